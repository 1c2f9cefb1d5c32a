/*
 * Extends ItemWithName with a float weight.
 */
namespace GameGenerator
{
    public class Unit : ItemWithName
    {
        public float weight { get; set; }

    }
}
