/*
 * The platform clock, which IPlatformStuff extends and the scheduler runs on.
 */
using System;

public interface IPlatformTime
{
	DateTime now {get;}
}
