/*
 * Defines the data model for generated levels (unit groups, waves, spawnpoint and social groups,
 * level and misc settings) and the helpers that read and use it. A serialization aggregator gets
 * one default JSON serializer per model type. GameGeneratorParameters reads text through an
 * ITextStorage and deserializes it with that aggregator, so each type it loads has to be
 * registered there under the same generic argument. Locator finds named items by linear search,
 * and UnitGroupCalculator uses a unit locator to sum the weights of a group's units.
 */
using System.Collections.Generic;

namespace GameGenerator {
    public class GameGeneratorSerializationFactory {
        /// <summary>
        /// Serializers are added under the exact generic type used when loading. For example,
        /// IEnumerable&lt;Wave&gt; matches the waves files read by getModeWeight, and
        /// IEnumerable&lt;Unit&gt; matches the units property.
        /// </summary>
        public IPandaSerializationAggregator create() {
            var aggregator = new PandaSerializationAggregator();
            aggregator.addSerializer<Unit>(new DefaultJsonSerializer<Unit>());
            aggregator.addSerializer<IEnumerable<Unit>>(new DefaultJsonSerializer<IEnumerable<Unit>>());
            aggregator.addSerializer<IEnumerable<UnitGroup>>(new DefaultJsonSerializer<IEnumerable<UnitGroup>>());
            aggregator.addSerializer<IEnumerable<Wave>>(new DefaultJsonSerializer<IEnumerable<Wave>>());
            aggregator.addSerializer<IEnumerable<SpawnpointGroup>>(new DefaultJsonSerializer<IEnumerable<SpawnpointGroup>>());
            aggregator.addSerializer<IEnumerable<SocialGroup>>(new DefaultJsonSerializer<IEnumerable<SocialGroup>>());
            aggregator.addSerializer<Level>(new DefaultJsonSerializer<Level>());
            aggregator.addSerializer<Misc>(new DefaultJsonSerializer<Misc>());
            return aggregator;
        }
    }

    public class GameGeneratorParameters {
        public const string WavesFileName = "Waves";
        public const string UnitsFileName = "Units";

        /// <summary>
        /// Source of raw file text; the file names passed to it are relative paths such as Units or
        /// Levels/&lt;level&gt;/modeNN/Waves.
        /// </summary>
        private ITextStorage textStorage_;
        private IPandaSerializationAggregator serializationAggregator_;

        public GameGeneratorParameters(ITextStorage sotrage, IPandaSerializationAggregator serializationAggregator) {
            serializationAggregator_ = serializationAggregator;
            textStorage_ = sotrage;
        }

        /// <summary>
        /// Returns null when storage gives no text for fileName, so every caller must handle a
        /// missing file. Otherwise the text is handed to the aggregator to build a T.
        /// </summary>
        private T loadAsset<T>(string fileName) where T : class {

            var code = textStorage_.readTextFile(fileName);

            if (code == null) {
                return null;
            }
            
            return serializationAggregator_.deserialize<T>(code);
        }

        /// <summary>
        /// Reads and deserializes the Units file on every access; nothing is cached, so repeated
        /// reads go back to storage.
        /// </summary>
        public IEnumerable<Unit> units { get { return loadAsset<IEnumerable<Unit>>(UnitsFileName); } }

        public int getModeWeight(string levelName, int mode) {
            // The mode is zero-padded to two digits: level "forest" with mode 3 gives
            // Levels/forest/mode03/Waves, and mode 123 gives mode123.
            var modesPath = string.Format("Levels/{0}/mode{1:00}", levelName, mode);
            var path = string.Format("{0}/{1}", modesPath, WavesFileName);
            
            // A missing waves file gives null, and the mode then weighs 0.
            var waves = loadAsset<IEnumerable<Wave>>(path);
            var result = 0;
            if (waves == null) {
                return result;
            }
            // The weight is the plain sum over waves: waves with totalWeight 4, 6 and 0 give 10.
            foreach (var wave in waves) {
                result += wave.totalWeight;
            }
            return result;
        }
    }

    public class LevelParameters
    {

        public LevelParameters() {
            
        }
    }

    public class WaveParameters
    {

        public WaveParameters() {
            
        }
    }

    public class Relationship
    {

        public Relationship() {
            
        }
    }
    
    public class FriendshipTable
    {

        public FriendshipTable() {
            
        }
    }

    /// <summary>
    /// Base for types found by name through Locator; names are compared with C# string equality,
    /// which is exact and case-sensitive.
    /// </summary>
    public class ItemWithName
    {

        public ItemWithName() {
            
        }

        public string name { get; set; }
    }

    public class UnitGroup : ItemWithName {

        public UnitGroup() {
            
        }

        public float spawnInterval {
            get;
            set;
        }

        public string socialGroup {
            get;
            set;
        }

        /// <summary>
        /// Unit names, each resolved through the unit locator in
        /// UnitGroupCalculator.weightCalculator.
        /// </summary>
        public IEnumerable<string> units {
            get;
            set;
        }
    }

    public class Wave
    {

        public Wave() {
            
        }

        public int index {
            get;
            set;
        }

        /// <summary>
        /// Summed over all waves of a mode by GameGeneratorParameters.getModeWeight.
        /// </summary>
        public int totalWeight {
            get;
            set;
        }
    }

    public class SpawnpointGroup
    {

        public SpawnpointGroup() {
            
        }

        public float priority {
            get;
            set;
        }

        public IEnumerable<string> spawnpoints {
            get;
            set;
        }
    }

    public class SocialGroup : ItemWithName {

        public SocialGroup() {
            
        }

        public Dictionary<string, float> relationship {
            get;
            set;
        }
    }

    public class Level {

        public Level() {
            
        }

        public int money {
            get;
            set;
        }

        public Dictionary<string, string> socialGroups {
            get;
            set;
        }
    }

    /// <summary>
    /// Lookup over a fixed sequence of named items; the sequence is enumerated again on every call,
    /// so it must not be null.
    /// </summary>
    public class Locator<T> : ILocator<T> where T : ItemWithName {
        private IEnumerable<T> items_;

        public Locator(IEnumerable<T> items) {
            items_ = items;
        }

        /// <summary>
        /// Returns the first item whose name matches, or null if none does. With duplicate names
        /// the earlier item always wins.
        /// </summary>
        public T byName(string name) {
            foreach(var item in items_) {
                if (item.name == name) {
                    return item;
                }
            }
            return null;
        }
    }

    public class UnitGroupCalculator : IUnitGroupCalculator {
        private ILocator<Unit> unitLocator_;
        private ILog log_;

        public UnitGroupCalculator(ILocator<Unit> unitLocator, ILog log) {
            log_ = log;
            unitLocator_ = unitLocator;
        }

        /// <summary>
        /// Sums unit weights over the group's unit names. A name the locator can't find is logged
        /// and adds nothing: names ["a", "b", "a"] with a of weight 2 and b missing give 4, because
        /// a repeated name counts each time.
        /// </summary>
        public float weightCalculator(UnitGroup unitGroup) {
            var result = 0.0f;
            foreach(var unitName in unitGroup.units) {
                var unit = unitLocator_.byName(unitName);
                if (unit == null) {
                    log_.LogError(string.Format("UnitGroupCalculator: can't locate unit with name '{0}'", unitName)); 
                    continue;                   
                }
                result += unit.weight;
            }
            return result;
        }
    }

    public class Misc {

        public Misc() {
            
        }

        public Dictionary<string, int> startTimeBonus {
            get;
            set;
        }

        public IEnumerable<string> boss {
            get;
            set;
        }
    }

    /// <summary>
    /// Gathers the parts of one level in a single object; it uses concrete List properties, while
    /// the aggregator registers the IEnumerable forms.
    /// </summary>
    public class LevelData {

        public LevelData() {
            
        }

        public List<UnitGroup> groups {
            get;
            set;
        }

        public List<Wave> waves {
            get;
            set;
        }

        public List<SpawnpointGroup> spawnpointGroups {
            get;
            set;
        }

        public List<SocialGroup> socialGroups {
            get;
            set;
        }

        public Level level {
            get;
            set;
        }

        public Misc misc {
            get;
            set;
        }
    }
}
