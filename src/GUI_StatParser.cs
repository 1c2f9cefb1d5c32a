/*
 * A HintParser subtype with no members of its own; GUI_StatController looks it up by this type.
 */
using UnityEngine;

public class GUI_StatParser : HintParser
{
}
