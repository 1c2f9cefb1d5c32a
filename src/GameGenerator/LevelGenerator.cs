/*
 * Turns the configured waves of a level into concrete generated waves. generate() walks the
 * configured waves in order and writes the 1-based wave index into the shared context_, which both
 * evaluate() and the registered meldetec function read. For each wave, generateWave picks a
 * spawnpoint group by priority and a leading social group that can afford the wave. It then spends
 * the wave's totalWeight as tokens on unit groups and deals them round-robin over one division per
 * spawnpoint. After a wave is built, generate sets its start delay from the previous kept wave and
 * raises a running wave cost.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace GameGenerator
{
    public class LevelGenerator
    {
        
        /// <summary>
        /// Default wave generation time in seconds (all waves except first).
        /// </summary>
        public int DefaultTimeToStart = 60;
        
        /// <summary>
        /// These bounds clamp the computed delay of every wave after the first. MinimumTimeToStart
        /// is also the floor that startTimeBonus entries can raise.
        /// </summary>
        public int MinimumTimeToStart = 30;
        public int MaximumTimeToStart = 120;
        
        /// <summary>
        /// waveCost starts at MinimumWaveCost and only grows. It gains WaveCostStep each time the
        /// count of already kept waves is a positive multiple of 5, and WaveCostBossStep for each
        /// later wave that contains a boss.
        /// </summary>
        public int MinimumWaveCost = 30;
        public int WaveCostStep = 10;
        public int WaveCostBossStep = 5;
        
        /// <summary>
        /// Holds the values visible to priority expressions. waveIndex is 1-based and counts every
        /// configured wave, and wavesCount is the configured total. The single instance is
        /// overwritten by generate before each generateWave call.
        /// </summary>
        private class Context
        {
            public int waveIndex { get; set; }
            public int wavesCount { get; set; }
        }
        private Context context_ = new Context();
        
        private readonly LevelData levelData_;
        
        private readonly IUnitGroupCalculator unitGroupCalculator_;
        
        private readonly IPlatformRandomizer randomizer_;
        private readonly ILog log_;
        private readonly IEvaluator evaluator_;
        private readonly Locator<SocialGroup> socialGroupLocator_;
        private readonly Locator<UnitGroup> groupLocator_;
        
		#region Calculation methods
		
        /// <summary>
        /// Only groups that fit into the remaining weight are returned.
        /// </summary>
        private List<UnitGroup> groupsForWeightAndSocialGroup(int weight, string socialGroup)
        {
            // A group is kept only if its socialGroup string equals the requested name exactly.
            // The weight test is inclusive: with 20 tokens left, groups weighing 15 and 20 qualify
            // and one weighing 25 does not.
            var results = new List<UnitGroup>();
            
            foreach (var @group in levelData_.groups)
            {
                if (@group.socialGroup != socialGroup)
                    continue;
                    
                var groupWeight = unitGroupCalculator_.weightCalculator(@group);
                if (groupWeight <= weight)
                {
                    results.Add(@group);
                }
            }
            
            return results;
        }
        
        private UnitGroup theSmallestGroup()
        {
            // Scans all groups regardless of social group. The first group seen seeds the minimum,
            // ties keep the earlier group, and an empty group list yields null.
            UnitGroup result = null;
            float weight = 0;
            
            foreach (var @group in levelData_.groups)
            {
                if (result == null)
                {
                    result = @group;
                    weight = unitGroupCalculator_.weightCalculator(@group);
                    continue;
                }
                
                var groupWeight = unitGroupCalculator_.weightCalculator(@group);
                if (groupWeight < weight)
                {
                    result = @group;
                    weight = groupWeight;
                }
            }
            
            return result;
        }
        
        private List<UnitGroup> groupsBySocialGroup(string socialGroupName)
        {
            // Uses exact, case-sensitive name comparison, in the original list order.
            var results = new List<UnitGroup>();
            foreach (var @group in levelData_.groups)
            {
                if (@group.socialGroup == socialGroupName)
                {
                    results.Add(@group);
                }
            }
            return results;
        }

        private int socialGroupMinimumWeight(string socialGroupName)
        {
            // Each weight is truncated to int: groups weighing 12.7 and 9.2 give 9. A social group
            // with no unit groups returns 0, which randomSocialGroup treats as fitting any wave.
            var result = 0;
            var groups = groupsBySocialGroup(socialGroupName);
            foreach (var @group in groups)
            {
                var weight = (int)unitGroupCalculator_.weightCalculator(@group);
                if (result == 0 || result > weight)
                {
                    result = weight;
                }
            }
            return result;
        }

        /// <summary>
        /// Roulette-wheel pick. Each item owns a slice of [0,1] proportional to its priority. For
        /// example, priorities 1 and 3 (sum 4) give the first item [0,0.25] and the second
        /// [0.25,1], and a boundary draw of 0.25 goes to the first because slices are tested in
        /// order. getPriority runs twice per item, so it must return the same value on both passes.
        /// If all priorities are zero, priority/sum is NaN, no test succeeds and null is returned,
        /// as it is for an empty collection.
        /// </summary>
        private T selectRandomGroup<T>(IEnumerable<T> collection, Func<T, float> getPriority) where T : class
        {
            var sum = 0f;
            foreach (var item in collection)
            {
                var priority = getPriority(item);
                sum += priority;
            }
            
            var r = randomizer_.random();
            var f = 0f;
            foreach (var item in collection)
            {
                var priority = getPriority(item);
                var f2 = f + priority / sum;
                
                if (r >= f && r <= f2)
                {
                    return item;
                }
                
                f = f2;
            }
            
            return null;
        }

        /// <summary>
        /// Same roulette pick for value types. With no match it returns default(T); for a
        /// KeyValuePair&lt;string, float&gt; that is a pair with a null Key.
        /// </summary>
        private T selectRandomGroupValueType<T>(IEnumerable<T> collection, Func<T, float> getPriority) where T : struct
        {
            var sum = 0f;
            foreach (var item in collection)
            {
                var priority = getPriority(item);
                sum += priority;
            }
            
            var r = randomizer_.random();
            var f = 0f;
            foreach (var item in collection)
            {
                var priority = getPriority(item);
                var f2 = f + priority / sum;
                
                if (r >= f && r <= f2)
                {
                    return item;
                }
                
                f = f2;
            }
            
            return new T();
        }

        /// <summary>
        /// Changes the given generated division by adding a unit group to it.
        /// </summary>
        /// <param name="division">The destination division.</param>
        /// <param name="group">The unit group to add.</param>
        private void addUnitGroupToDivision(GeneratedDivision division, UnitGroup group)
        {
            // The division keeps the largest spawnInterval of all groups added to it: adding
            // groups with 1.5 and then 2 leaves 2.
            if (group.spawnInterval > division.spawnInterval)
            {
                division.spawnInterval = group.spawnInterval;
            }
            
            // Each unit name becomes its own GeneratedUnit, keeping the group's order and any
            // repeated names.
            foreach (var unit in group.units)
            {
                var newUnit = new GeneratedUnit()
                {
                    name = unit
                };
                division.units.Add(newUnit);
            }
        }
		#endregion
		
        public LevelGenerator(LevelData levelData, IUnitGroupCalculator unitGroupCalculator, IPlatformRandomizer randomizer, IEvaluator evaluator, ILog log)
        {
            levelData_ = levelData;
            unitGroupCalculator_ = unitGroupCalculator;
            evaluator_ = evaluator;
            randomizer_ = randomizer;
            log_ = log;
            
            socialGroupLocator_ = new Locator<SocialGroup>(levelData_.socialGroups);
            groupLocator_ = new Locator<UnitGroup>(levelData_.groups);
            
            // Registers the meldetec function so that priority expressions can call it with the
            // current wave index.
            evaluator_.addFunction("meldetec", functionMeldetec);
        }
		
		#region Evaluation methods
		
        /// <summary>
        /// Casts results of evaluation to float.
        /// </summary>
        /// <param name="result">The result of expression evaluastion.</param>
        /// <returns>The result casted to float.</returns>
        private float castToFloat(object result)
        {
            if (result is int)
            {
                return (int)result;
            }
            
            if (result is double)
            {
                return (float)(double)result;
            }
            
            if (result is float)
            {
                return (float)result;
            }
            
            // Any other result type, including null, long or decimal, evaluates as priority 0.
            return 0;
        }

        /// <summary>
        /// This function is idiosyncrasy in the game generator.
        /// </summary>
        /// <param name="parameters">Function parameters: first wave, last wave and priority.</param>
        /// <returns>The priority if the current wave is within the range, otherwise 0.</returns>
        private float functionMeldetec(List<object> parameters)
        {
            // A call with the wrong number of arguments is treated as priority 0 instead of
            // failing.
            if (parameters.Count != 3)
            {
                return 0;
            }
            
            // The first two arguments are unboxed straight to int, so they must arrive boxed as
            // int; a double or float argument throws InvalidCastException.
            var waveStart = (int)parameters[0];
            var waveEnd = (int)parameters[1];
            var priority = castToFloat(parameters[2]);
            
            // The range is inclusive on the 1-based wave index: meldetec(3, 5, 2.5) gives 2.5 in
            // waves 3 to 5 and 0 in wave 6.
            if (context_.waveIndex >= waveStart && context_.waveIndex <= waveEnd)
            {
                return priority;
            }
            
            return 0;
        }

        private float evaluate(string expressionString)
        {
            // The variables are read from context_ at call time, so the same expression gives
            // different priorities per wave once generate has updated waveIndex.
            var variables = new Dictionary<string, object>()
            {
                {"waveIndex", context_.waveIndex},
                {"wavesCount", context_.wavesCount}
            };
            
            return evaluator_.evaluate(expressionString, variables);
        }
        
        private Dictionary<string, float> evaluateSocialGroups(Dictionary<string, string> socialGroups)
        {
            var results = new Dictionary<string, float>();
            
            foreach (var pair in socialGroups)
            {
                // Keys come from a dictionary, so Add cannot hit a duplicate here.
                results.Add(pair.Key, evaluate(pair.Value));
            }
            
            return results;
        }
        
        /// <summary>
        /// Evaluates the social group priorities of the level, keeps those whose
        /// lightest unit group fits into the wave weight and picks one of them at random by priority.
        /// </summary>
        /// <param name="waveWeight">The total weight of the wave.</param>
        /// <returns>The selected social group or null if it can't be found.</returns>
        private SocialGroup randomSocialGroup(int waveWeight)
        {
            Func<KeyValuePair<string, float>, float> getPriority;
            getPriority = (KeyValuePair<string, float> x) => x.Value;
            
            var socialGroups = evaluateSocialGroups(levelData_.level.socialGroups);
            
            var allowedSocialGroups = new Dictionary<string, float>();
            foreach(var group in socialGroups)
            {
                // A social group is eligible only if its lightest unit group, truncated to int,
                // fits the wave's total weight.
                var minimumWeight = socialGroupMinimumWeight(group.Key);
                if (minimumWeight <= waveWeight)
                {
                    allowedSocialGroups.Add(group.Key, @group.Value);
                }
            }
            
            // If no social group is eligible, the default pair's null Key matches no definition,
            // so the error is logged and null is returned.
            var randomSocialGroupPair = selectRandomGroupValueType(allowedSocialGroups, getPriority);
            var randomSocialGroupName = randomSocialGroupPair.Key;
            
            // The name picked from the level's priority map is resolved against the SocialGroup
            // definitions list, which holds the relationship tables.
            foreach(var group in levelData_.socialGroups)
            {
                if (group.name == randomSocialGroupName)
                {
                    return group;
                }
            }
            
            log_.LogError(String.Format("randomSocialGroup () : can't found {0}", randomSocialGroupName));
            return null;
        }
		
		#endregion
		
        private GeneratedWave generateWave(Wave wave)
        {
            // tokens is the budget that unit group weights are subtracted from until no affordable
            // group remains.
            var tokens = wave.totalWeight;
            var generatedWave = new GeneratedWave();

            var spawnGroup = selectRandomGroup(levelData_.spawnpointGroups, (x) => x.priority);
            var socialGroup = this.randomSocialGroup(wave.totalWeight);
            var relationWeights = new Dictionary<string, string>();
            
            // A wave with no usable social group produces null. generate() then skips it.
            if (socialGroup == null)
            {
                return null;
            }
            
            // This is a placeholder, because generate overwrites timeToStart on every wave it
            // keeps.
            generatedWave.timeToStart = MinimumTimeToStart;
            generatedWave.divisions  = new List<GeneratedDivision>();
            
            // A dealer for ALL other social groups in level.json.
            foreach (var scoialGroup in levelData_.level.socialGroups)
            {
                if (!socialGroup.relationship.ContainsKey(scoialGroup.Key))
                {
                    log_.LogError(String.Format("Can't find {0} in {1}.relationship!", scoialGroup.Key, socialGroup.name));
                    continue;
                }
                
                var relation = socialGroup.relationship[scoialGroup.Key];
                // Each candidate's priority expression is wrapped and scaled by the leading
                // group's relation to it. For example, expression "waveIndex * 2" with a relation
                // of 0.5 becomes "(waveIndex * 2) * 0.5". Invariant culture keeps the decimal
                // point from being written as a comma. Level social groups missing from the
                // relationship table are left out of the draw.
                relationWeights.Add(scoialGroup.Key, String.Format(System.Globalization.CultureInfo.InvariantCulture, "({0}) * {1}", scoialGroup.Value, relation));
            }
            
            // Creates one division per spawnpoint name of the chosen group, in the group's order,
            // so the division count equals that group's spawnpoint count.
            foreach (var spawnpoint in spawnGroup.spawnpoints)
            {
                var division = new GeneratedDivision();
                division.spawnpointName = spawnpoint;
                division.units = new List<GeneratedUnit>();
                
                generatedWave.divisions.Add(division);
            }
            
            // Only the starting division is random; after it, groups are dealt to divisions in
            // order.
            var spawnpointIndex = randomizer_.randomIndex(0, generatedWave.divisions.Count);
            
            var iteration = 0;
            while (tokens > 0)
            {
                String randomSocialGroupName;
                
                // The first group always comes from the leading social group. Later groups come
                // from a relation-weighted draw that re-evaluates every expression on each
                // iteration.
                if (iteration == 0)
                {
                    randomSocialGroupName = socialGroup.name;
                }
                else
                {
                    var selectedPair = selectRandomGroupValueType(relationWeights, (x) => { return evaluate(x.Value); });
                    randomSocialGroupName = selectedPair.Key;
                }
                
                var groups = groupsForWeightAndSocialGroup(tokens, randomSocialGroupName);
                // Generation stops once no group of the picked social group fits into the
                // remaining tokens. That can leave budget unspent.
                if (groups.Count == 0)
                {
                    break;
                }
                
                var randomGroupIndex = randomizer_.randomIndex(0, groups.Count);
                var unitGroup = groups[randomGroupIndex];
                var weight = unitGroupCalculator_.weightCalculator(unitGroup);
                
                // The index advances before wrapping: with 3 divisions and a start of 2, groups go
                // to divisions 2, 0, 1, 2 and so on.
                var division = generatedWave.divisions[spawnpointIndex++];
                if (spawnpointIndex == generatedWave.divisions.Count)
                {
                    spawnpointIndex = 0;
                }

                addUnitGroupToDivision(division, unitGroup);
                
                // Weight is truncated before subtracting: a group of 7.8 with 8 tokens left leaves
                // 1. Because only groups with weight at most tokens are chosen, tokens never drops
                // below zero.
                tokens -= (int)weight;
                iteration++;
            }
            
            return generatedWave;
        }
        
        private bool waveContains(GeneratedWave wave, IEnumerable<string> mobNames)
        {
            // A level without a boss list never counts any wave as a boss wave.
            if (mobNames == null)
            {
                return false;
            }
            
            foreach (var division in wave.divisions)
            {
                foreach (var unit in division.units)
                {
                    foreach (var mobName in mobNames)
                    {
                        if (unit.name == mobName)
                        {
                            // Returns on the first unit whose name appears in mobNames.
                            return true;
                        }
                    }
                }
            }
            
            return false;
        }
        
        private void calculateTimeToStart(GeneratedWave wave, GeneratedWave previousWave)
        {
            var minimumTimeToStart = MinimumTimeToStart;
            var maximumTimeToStart = MaximumTimeToStart;
            var timeToStart = 0;
            
            // Each division of the previous wave contributes spawnInterval × unit count × 3,
            // truncated per division. For example, 1.5 × 4 × 3 = 18 plus 2 × 10 × 3 = 60 gives 78,
            // which lies inside [30,120].
            foreach (var division in previousWave.divisions)
            {
                timeToStart += (int)(division.spawnInterval * division.units.Count * 3f);
                
                foreach (var unit in division.units)
                {
                    // The floor rises to the largest startTimeBonus of any unit in the previous
                    // wave, so a unit with bonus 90 turns the 78 above into 90.
                    if (levelData_.misc.startTimeBonus.ContainsKey(unit.name))
                    {
                        var val = levelData_.misc.startTimeBonus[unit.name];
                        if (val > minimumTimeToStart)
                        {
                            minimumTimeToStart = val;
                        }
                    }
                }
            }
            
            // The minimum is checked first, so a bonus above MaximumTimeToStart wins over the
            // maximum clamp.
            if (timeToStart < minimumTimeToStart)
            {
                timeToStart = minimumTimeToStart;
            }
            else if (timeToStart > maximumTimeToStart)
            {
                timeToStart = maximumTimeToStart;
            }
            
            wave.timeToStart = timeToStart;
        }
        
        public GeneratedLevel generate()
        {
            var generatedLevel = new GeneratedLevel();
            generatedLevel.money = levelData_.level.money;
            generatedLevel.waves = new List<GeneratedWave>();
            
            var waveCost = MinimumWaveCost;
            
            // waveNumber counts every configured wave, including skipped ones, so waveIndex keeps
            // matching the wave's position in the Waves file.
            var waveNumber = 1;
            context_.wavesCount = levelData_.waves.Count;
            foreach (var wave in levelData_.waves)
            {
                context_.waveIndex = waveNumber++;
                var generatedWave = generateWave(wave);
                if (generatedWave == null)
                {
                    continue;
                }
                
                if (generatedLevel.waves.Count == 0)
                {
                    // The first kept wave uses the fixed default delay, and its waveCost is left
                    // as constructed.
                    generatedWave.timeToStart = DefaultTimeToStart;
                }
                else
                {
                    // The count here excludes the current wave. Waves 2–5 cost 30, the 6th (count
                    // 5) costs 40 and the 11th costs 50, before any boss increments, which also
                    // persist for later waves.
                    if (generatedLevel.waves.Count % 5 == 0)
                    {
                        waveCost += WaveCostStep;
                    }
                    
                    if (waveContains(generatedWave, levelData_.misc.boss))
                    {
                        waveCost += WaveCostBossStep;
                    }
                    
                    // The delay is based on the last wave actually kept, not on the previous
                    // configured wave.
                    calculateTimeToStart(generatedWave, generatedLevel.waves[generatedLevel.waves.Count - 1]);
                    generatedWave.waveCost = waveCost;
                }
                
                generatedLevel.waves.Add(generatedWave);
            }
            
            return generatedLevel;
        }
    }
}
