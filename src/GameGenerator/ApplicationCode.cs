/*
 * Builds a Generator from text storage rooted at Settings/GameGenerator, a JSON serialization
 * aggregator, the game's shared log, an Evaluator and a System.Random-backed randomizer. The unit
 * list is passed as null.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GameGenerator {
    public class GameGeneratorFactory {
        public Generator create() {
            var storage = new ResourceTextStorage("Settings/GameGenerator");
            var fileFactory = new GameGeneratorSerializationFactory();
            var serialization = fileFactory.create();
            var log = TheGame.log;
            var platformRandomizer = new PlatformRandomizer();
            IEnumerable<Unit> units = null;
            var generator = new Evaluator();
            var mainGenerator = new Generator(storage, serialization, units, generator, log, platformRandomizer);
            return mainGenerator;
        }
    }

    public class PlatformRandomizer : IPlatformRandomizer {
        private System.Random random_ = new System.Random();

        public PlatformRandomizer() {
            
        }

        public float random() {
            return (float)random_.NextDouble();
        }

        /// <summary>
        /// System.Random.Next treats maximum as exclusive, so randomIndex(0, 3) returns 0, 1 or 2.
        /// </summary>
        public int randomIndex(int minimum, int maximum) {
            return random_.Next(minimum, maximum);
        }
    }
}
