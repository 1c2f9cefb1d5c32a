/*
 * Builds the resource paths for one level and difficulty mode and loads the JSON assets through
 * the text storage and serialization aggregator. The units list is the one exception when a list
 * is injected through the constructor. If any asset is missing it logs which one and returns null.
 * Otherwise it copies the loaded collections into a LevelData and hands it, with a
 * UnitGroupCalculator over the units, to a new LevelGenerator whose generate() result is returned.
 * Each call creates a fresh LevelGenerator, so no generation state carries over between calls.
 */
using System;
using System.Collections.Generic;
using GameGenerator;

namespace GameGenerator
{
    public class Generator
    {
        public const string UnitsFileName = "Units";
        public const string GroupsFileName = "Groups";
        public const string WavesFileName = "Waves";
        public const string SpawnpointGroupsFileName = "SpawnpointGroups";
        public const string SocialGroupsFileName = "SocialGroups";
        public const string LevelFileName = "Level";
        public const string MiscFileName = "Misc";
		
		private ITextStorage textStorage_;
        private IPandaSerializationAggregator serializationAggregator_;
        private ILog log_;
        private IPlatformRandomizer randomizer_;
        private IEnumerable<Unit> units_;
        private IEvaluator evaluator_;
        
        public Generator(ITextStorage textStorage, IPandaSerializationAggregator serializationAggregator, IEnumerable<Unit> units, IEvaluator evaluator, ILog log, IPlatformRandomizer randomizer)
        {
            serializationAggregator_ = serializationAggregator;
			textStorage_ = textStorage;
			units_ = units;
			evaluator_ = evaluator;
			log_ = log;
			randomizer_ = randomizer;
        }
        
        /// <summary>
        /// Returns null only when the storage returns no text for the file. The deserialized object
        /// is passed back as the aggregator produced it, so the caller's null checks catch only
        /// missing files.
        /// </summary>
        private T loadAsset<T>(string fileName) where T : class
        {
            var jsonString = textStorage_.readTextFile(fileName);

            if (jsonString == null)
            {
                return null;
            }

            var data = serializationAggregator_.deserialize<T>(jsonString);
            return data;
        }
        
        public GeneratedLevel generateLevel(string levelName, int mode)
        {
            // Mode is zero-padded to two digits: level "Forest" with mode 3 gives
            // "Levels/Forest/mode03", and the waves path becomes "Levels/Forest/mode03/Waves".
            var levelModeBase = String.Format("Levels/{0}/mode{1:00}", levelName, mode);
            
            var wavesName         = String.Format("{0}/{1}", levelModeBase, WavesFileName);
            var levelName_        = String.Format("{0}/{1}", levelModeBase, LevelFileName);
            var spawnpointsName   = String.Format("Levels/{0}/{1}", levelName, SpawnpointGroupsFileName);
            var localSpawnpoints = String.Format("{0}/{1}", levelModeBase, SpawnpointGroupsFileName);
			
			// Spawnpoint groups default to the level-wide file, but a SpawnpointGroups file inside
			// the mode folder takes precedence for that mode.
			if (textStorage_.fileExists(localSpawnpoints))
			{
				spawnpointsName = localSpawnpoints;
			}
			
			
            // A units list passed to the constructor is used as is, and the shared Units file is
            // read only when none was given.
            var units = units_ ?? loadAsset<IEnumerable<Unit>>(UnitsFileName);
            var groups = loadAsset<IEnumerable<UnitGroup>>(GroupsFileName);
            var waves = loadAsset<IEnumerable<Wave>>(wavesName);
            var spawnpoints = loadAsset<IEnumerable<SpawnpointGroup>>(spawnpointsName);
            var socialGroups = loadAsset<IEnumerable<SocialGroup>>(SocialGroupsFileName);
            var level = loadAsset<Level>(levelName_);
			var misc = loadAsset<Misc>(MiscFileName);
            
            // Every asset is loaded before any check, so all the files are read even when an
            // earlier one is missing. The checks then report only the first missing asset in this
            // order.
            if (units == null)
            {
                log_.Log("Can't get the units list!");
                return null;
            }
            
            if (groups == null)
            {
                log_.Log("Can't get the unit groups list!");
                return null;
            }
            
            if (waves == null)
            {
                log_.Log("Can't get the waves list!");
                return null;
            }
            
            if (spawnpoints == null)
            {
                log_.Log("Can't get the spawnpoints list!");
                return null;
            }
            
            if (socialGroups == null)
            {
                log_.Log("Can't get the social group list!");
                return null;
            }
            
            if (level == null)
            {
                log_.Log("Can't get the level description!");
                return null;
            }
            
			if (misc == null)
			{
				log_.Log("Can't get the misc!");
				return null;
			}
			
            var unitLocator = new Locator<Unit>(units);
            var calculator = new UnitGroupCalculator(unitLocator, log_);
            // The collections are copied into new lists so LevelData gets List instances, whatever
            // enumerable type the deserializer returned.
            var levelData = new LevelData()
            {
                groups              = new List<UnitGroup>(groups),
                spawnpointGroups    = new List<SpawnpointGroup>(spawnpoints),
                waves               = new List<Wave>(waves),
                socialGroups        = new List<SocialGroup>(socialGroups),
                level               = level,
                misc                = misc
            };
            
		
            var generator = new LevelGenerator(levelData, calculator, randomizer_, evaluator_, log_);
            var generatedLevel = generator.generate();
            
            return generatedLevel;
        }
    }
}
