/*
 * Names one unit inside a generated division.
 */
namespace GameGenerator
{
    public class GeneratedUnit
    {
        public string name { get; set; }
    }
}
