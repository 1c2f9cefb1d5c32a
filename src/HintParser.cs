/*
 * Builds rich hint text as GameObjects under an output object. setParsingString takes the token
 * queue from RichTextParser.proceedString. Each string token is split into word and space runs and
 * instantiated as SpriteText pieces. Each tag token changes the font, breaks the line, or inserts
 * an image or a value read from game data, statistics, achievements or skills.
 * withdrawObject(GameObject) lays every piece out, wrapping at width and centring Center-aligned
 * lines, using horizontalOffset, verticalOffset and currentString as shared layout state. Font
 * tags save formats on a stack so a close tag restores the previous one. With width 0, the widest
 * line becomes width at the end.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public class HintParser : UnityEngine.MonoBehaviour {
    /// <summary>
    /// The ref parameters let the lambda in splitString clear the caller's pending run after adding
    /// it to the list.
    /// </summary>
    private delegate void addStr(ref List<string> strList, ref string str);

    [System.Serializable]
    public class TextFormat : ICloneable{
        public int size = 17;
        public string textGO = string.Empty;
        public SpriteText.Alignment_Type aligment = new SpriteText.Alignment_Type();

        /// <summary>
        /// Changes and returns the same SpriteText instance; textGO is not applied here but chooses
        /// the prefab in withdrawObject(string).
        /// </summary>
        public SpriteText setFormat(SpriteText spText){
            SpriteText resSpText = spText;
            resSpText.SetCharacterSize(size);
            resSpText.SetAlignment(aligment);
            return resSpText;
        }

        #region ICloneable

        public object Clone()
        {
            TextFormat res = new TextFormat();
            res.size = size;
            res.aligment = aligment;
            res.textGO = textGO;
            return res;
        }
        #endregion
    }
    public enum Plane{
        XY,
        XZ,
    }

    public UnityEngine.GameObject outputObject;
    public Plane hintPlane = Plane.XZ;
    public float width = 0;
	protected float height = 0;
    /// <summary>
    /// Line pitch is the font size times this factor, so at size 17 each new line moves down by
    /// 17.85.
    /// </summary>
    const float heightOffsetMod = 1.05f;
    /// <summary>
    /// Base format set in the inspector; resetFormat clones it, so tags never change it.
    /// </summary>
    public TextFormat curTextFormat = new TextFormat();

    UnityEngine.GameObject currentOutputObject;
    /// <summary>
    /// Formats saved by open font tags; the bottom entry is the parse's starting format.
    /// </summary>
    Stack<TextFormat> formatStack = new Stack<TextFormat>();
    /// <summary>
    /// Offset of the next piece along the line, added to the prefab's own position.
    /// </summary>
    float horizontalOffset = 0;
    /// <summary>
    /// Distance of the current line below the first, grown by nextString.
    /// </summary>
    float verticalOffset = 0;
    TextFormat textFormat = new TextFormat();
    /// <summary>
    /// Pieces on the current line, used for wrapping, centring and measuring the line's width.
    /// </summary>
    List<UnityEngine.GameObject> currentString = new List<UnityEngine.GameObject>();
    /// <summary>
    /// Widest finished line, tracked only while width is 0.
    /// </summary>
    float maxWidth = 0;

    public void saveFormat(){
        // Pushes the current instance itself; processingFormat then edits a copy, so the stacked
        // entry keeps its values.
        formatStack.Push(textFormat);
    }

    /// <summary>
    /// The starting copy is pushed too, so one unmatched close tag pops it back; a further one
    /// makes Stack.Pop throw on the empty stack.
    /// </summary>
    public void resetFormat(){
        textFormat = curTextFormat.Clone() as TextFormat;
        formatStack.Clear();
        formatStack.Push(textFormat);
    }

    public TextFormat prevFormat(){
        return (TextFormat)formatStack.Pop();
    }

    /// <summary>
    /// When a GameSettings instance exists, unit and tower values come from the prefabs' upgraded
    /// figures, otherwise from the meta descriptions.
    /// </summary>
    public bool updateWithSkilltree
    {
		get{
	       return GameSettings.instance != null;
		}
    }

    /// <summary>
    /// Only a single argument is handled: it is localized and laid out under outputObject. Any
    /// other count does nothing.
    /// </summary>
    public virtual void setString(params string[] text){
        if (text.Length == 1) {
            setParsingString(TheGame.localization.getLocalizedString(text[0]), outputObject);
        }
    }

    protected void setParsingString(string text, UnityEngine.GameObject outObject = null){

        // Falls back to outputObject; with neither set, nothing is built.
        currentOutputObject = outObject == null ? outputObject : outObject;
        if(currentOutputObject == null)return;

        Queue<object> queue = RichTextParser.proceedString(text);
        object elem = null;
        horizontalOffset = 0;
        verticalOffset = 0;
        maxWidth = 0;
        currentString.Clear();
        // Layout state starts over on each parse; pieces from an earlier parse stay in place
        // unless reset removes them.
        resetFormat();
        while (queue.Count > 0) {
            elem = queue.Dequeue();
            withdrawObject(elem);
        }
        // Height is the last line's offset plus one unscaled size, so two lines at size 17 give
        // 17.85 + 17 = 34.85.
        height = verticalOffset + getHeightOffset(false);
		// A zero width means no wrapping; the widest line then becomes width, so later parses on
		// this component wrap to it.
		if (width == 0) {
            width = checkMaxWidth();
        }
    }

    public virtual void reset(UnityEngine.GameObject outObject = null){
        currentOutputObject = outObject == null ? outputObject : outObject;
        // Object.Destroy takes effect after the frame's update, so childCount does not shrink
        // while looping.
        for(int i = 0; i < currentOutputObject.transform.childCount;++i){
            UnityEngine.Object.Destroy(currentOutputObject.transform.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Dispatches on the runtime type; tokens of any other type are ignored.
    /// </summary>
    void withdrawObject(object obj){
        if (obj.GetType() == typeof(string)) {
            withdrawObject(obj as string);
        }
        if (obj.GetType() == typeof(RichTextParser.tagDescription)) {
            withdrawObject(obj as RichTextParser.tagDescription);
        }
    }

    void withdrawObject(string str){
        // With no prefab path in the format, the text is dropped.
        if (textFormat.textGO != string.Empty) {
            string[] textSplitted = splitString(str);
            foreach (string text in textSplitted) {
                // Space runs are skipped at the start of a line, so no line begins with blanks.
                if (text.Replace(" ", string.Empty) == string.Empty 
                    && currentString.Count == 0) continue;
                    
                // Each word and each space run is its own instantiated prefab, so a line can wrap
                // only between runs.
                UnityEngine.GameObject tempGOtextLine = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load(textFormat.textGO)) as UnityEngine.GameObject;
                if (hintPlane == Plane.XY) { 
                    tempGOtextLine.transform.localEulerAngles = UnityEngine.Vector3.zero;
                }
                else if (hintPlane == Plane.XZ) { 
					// The XZ plane lays the text flat by turning it 90 degrees about x.
					tempGOtextLine.transform.localEulerAngles = new UnityEngine.Vector3(90, 0 , 0);
				}
                SpriteText sptTextLine = tempGOtextLine.GetComponent<SpriteText>();
                textFormat.setFormat(sptTextLine);
                sptTextLine.maxWidth = width;
                // Each run is passed through localization again before it is shown.
                sptTextLine.Text = TheGame.localization.getLocalizedString(text);
                withdrawObject(tempGOtextLine);
            }
        }
    }

    void withdrawObject(RichTextParser.tagDescription tag){
        switch (tag.tagName) {
            case "br":
            processingBR(tag);
            break;
            case "font":
            processingFormat(tag);
            break;
            case "tower":
            processingObject(tag);
            break;
            case "enemy":
            processingObject(tag);
            break;
            case "unit":
            processingObject(tag);
            break;
            case "image":
            processingImage(tag);
            break;
            case "stat":
            processingStatistic(tag);
            break;
			case "achieve":
			processingAchievement(tag);
			break;
            case "skill":
            processingSkill(tag);
            break;
            default:
            break;
        }
    }

    void withdrawObject(UnityEngine.GameObject goToOutput){
        // The width the current line would have with this piece added.
        float currentWidth = 0;
        foreach (UnityEngine.GameObject go in currentString) {
            currentWidth += go.renderer.bounds.size.x;
        }
        currentWidth += goToOutput.renderer.bounds.size.x;

        // A piece that would overflow a line already holding pieces starts a new line; one wider
        // than the width alone stays where it is, leaving no empty line. A whitespace-only piece
        // that would overflow is dropped rather than starting a new line with it. The piece has
        // already been instantiated and is left unparented.
        if (width != 0 && currentWidth > width && currentString.Count > 0){
            SpriteText sText = goToOutput.GetComponent<SpriteText>();
            if (sText != null && sText.Text.Replace(" ", string.Empty) == string.Empty) {
				return; //weird hypnotoad is breaking text on new inappropriate line
            }
            nextString();
            currentWidth = goToOutput.renderer.bounds.size.x;
        }

        // Parented to the output object and given its layer, so the piece renders with it.
        goToOutput.transform.parent = currentOutputObject.transform;
        goToOutput.layer = currentOutputObject.layer;
        if (hintPlane == Plane.XY) {
            // The prefab's own position is the base: the piece moves right by horizontalOffset and
            // down by verticalOffset, on y in XY and on z in XZ.
            goToOutput.transform.localPosition = new UnityEngine.Vector3(goToOutput.transform.position.x + horizontalOffset, goToOutput.transform.position.y - verticalOffset, goToOutput.transform.position.z);
        }
        else {
            goToOutput.transform.localPosition = new UnityEngine.Vector3(goToOutput.transform.position.x + horizontalOffset, goToOutput.transform.position.y, goToOutput.transform.position.z - verticalOffset);
        }
        currentString.Add(goToOutput);
        // The offset moves on past each piece, but for centred lines with a width, placed below.
        if (width == 0 || textFormat.aligment != SpriteText.Alignment_Type.Center) {
            horizontalOffset += goToOutput.renderer.bounds.size.x;
        }
        // Centered lines are placed again from the left on each add, so the whole line stays
        // centred in width; each piece keeps its line's offset (y in XY, z in XZ).
        if (width != 0 && textFormat.aligment == SpriteText.Alignment_Type.Center) {
            horizontalOffset = width / 2 - currentWidth / 2;
            foreach (UnityEngine.GameObject go in currentString) {
                go.transform.localPosition = new UnityEngine.Vector3(horizontalOffset, go.transform.localPosition.y, go.transform.localPosition.z);
                horizontalOffset += go.renderer.bounds.size.x;
            }
        }
    }

    /// <summary>
    /// An indent parameter adds that many units to the line drop; a value that does not parse
    /// counts as 0.
    /// </summary>
    void processingBR(RichTextParser.tagDescription tag){
        string indent = getTagParameter(tag, "indent");
        int indentSize = 0;
        if (indent != null) {
            try {
                indentSize = Int32.Parse(indent);
            } catch (Exception e) {
                indentSize = 0;
            }
        }
        nextString(indentSize);
    }

    void processingFormat(RichTextParser.tagDescription tag){
        if (tag.type == RichTextParser.tagDescription.tagType.CloseTag) {
            // Restores the format saved when the matching open tag was read.
            textFormat = prevFormat();
            return;
        }

        // The format in force is pushed before the tag changes a copy of it, so that the matching
        // close tag pops back to it.
        saveFormat();
        textFormat = textFormat.Clone() as TextFormat;
        string size = getTagParameter(tag, "size");
        string name = getTagParameter(tag, "name");
        string align = getTagParameter(tag, "align");
        if (size != null) {
            // Parsed as an int; a non-numeric size throws out of the parse.
            textFormat.size = Int32.Parse(size);
        }
        if (name != null) {
            textFormat.textGO = name;
        }
        if (align != null) {
            // Matched to an Alignment_Type name, ignoring case.
            textFormat.aligment = (SpriteText.Alignment_Type)Enum.Parse(typeof(SpriteText.Alignment_Type), align,true);
        }
    }

    void processingImage(RichTextParser.tagDescription tag){
        string imageAsset = getTagParameter(tag, "path");
        string animName= getTagParameter(tag, "name");
        
        // Both path and name are required; if either is missing, the text "(ERR!)" is written
        // instead.
        if(imageAsset == null || animName == null){ 
            withdrawObject("(ERR!)");
            return;
        }
            
        UnityEngine.GameObject imageGO = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load(imageAsset)) as UnityEngine.GameObject;
        PackedSprite spriteGO = imageGO.GetComponent<PackedSprite>();
        UVAnimation anim = spriteGO.GetAnim(animName);
        // The sprite plays the named animation only if it has one, and is then laid out like a
        // word.
        if (anim != null) {
            spriteGO.DoAnim(animName);
        }
        withdrawObject(imageGO);
    }

    /// <summary>
    /// Handles tower, enemy and unit tags; name and type are both required, otherwise "(ERR!)" is
    /// written.
    /// </summary>
    void processingObject(RichTextParser.tagDescription tag){
        string type = tag.tagName;	//means the tag.
        string name = getTagParameter(tag, "name");
        string param = getTagParameter(tag, "type");
        if(name == null || param == null){ 
            withdrawObject("(ERR!)");
            return;
        }

		// Takes the first path in this tag's library list that contains name as a substring, so a
		// short name can match a longer one.
		string path = Array.Find(TheGame.instance.objectsLibrary.getArray(type),delegate(string x) {
                return x.Contains(name);
        });		
		string type_value = string.Empty;
		// With no matching path, the text "ObjectNotFound!" is written.
		if (string.IsNullOrEmpty(path)) {
			type_value = "ObjectNotFound!";
		} else {
			switch (type) {
				case "unit":
					// The prefab is loaded only when updateWithSkilltree is true, otherwise null
					// is passed; the meta description is matched by exact name.
					type_value = processingObject(tag, updateWithSkilltree ? TheGame.instance.objectsLibrary.getObjectByPath<AlliedUnit>(path) : null,  TheGame.objectsMeta.units.Find(delegate(UnitDescript obj) {
						return obj.name == name;
					}));
                    break;
				case "enemy":
					type_value = processingObject(tag, updateWithSkilltree ? TheGame.instance.objectsLibrary.getObjectByPath<EnemyBase>(path) : null, TheGame.objectsMeta.enemies.Find(delegate(EnemyDescript obj) {
						return obj.name == name;
                    }));
                    break;
				case "tower":
					type_value = processingObject(tag, updateWithSkilltree ? TheGame.instance.objectsLibrary.getObjectByPath<TowerBase>(path) : null, TheGame.objectsMeta.towers.Find(delegate(TowerDescript obj) {
						return obj.name == name;
                    }));
                    break;
				default:
					type_value = "(ERR!)";
                    break;
			}
		}
        withdrawObject(type_value);
    }
    #region proccessing
    /// <summary>
    /// Damage, ranged damage and health come from the prefab's upgraded values when
    /// updateWithSkilltree is true. Resistances always come from the meta, and an unknown type
    /// gives "UnknownParam".
    /// </summary>
    string processingObject(RichTextParser.tagDescription tag, AlliedUnit unit, UnitDescript unitMeta){
        string result = string.Empty;
        string param = getTagParameter(tag, "type");
        switch (param) {	
            case "damage":		
				result = updateWithSkilltree ? unit.upgradedDamage.ToString() : unitMeta.damage.ToString();					
            break;
            case "damageRanged":			
				result = updateWithSkilltree ? unit.upgradedRangedDamage.ToString() : unitMeta.damageRanged.ToString();              
            break;
            case "health":        
				result = updateWithSkilltree ?  unit.upgradedHealth.ToString() : unitMeta.health.ToString();              
            break;
            case "resistPhys":
				result = HumanBase.Resistance.convertToString(unitMeta.resistPhys);
            break;
            case "resistMag":
				result = HumanBase.Resistance.convertToString(unitMeta.resistMag);
            break;
            default:
                result = "UnknownParam";
            break;
        }

        return result;
    }

    /// <summary>
    /// Every enemy value comes from the meta description.
    /// </summary>
    string processingObject(RichTextParser.tagDescription tag, EnemyBase enemy, EnemyDescript enemyMeta){
        string result = string.Empty;
        string param = getTagParameter(tag, "type");
        switch (param) {	
            case "damage":				
				result = enemyMeta.damage.ToString();					
            break;
            case "damageRanged":			
				result = enemyMeta.damageRanged.ToString();	                
            break;
            case "health":			
				result = enemyMeta.health.ToString();	               
            break;
            case "penalty":				
				result = enemyMeta.penalty.ToString();	                
            break;
            case "reward":				
				result = enemyMeta.reward.ToString();	                
            break;
            case "speed":
				result = enemyMeta.speed.ToString();
            break;
            case "resistPhys":
				result = HumanBase.Resistance.convertToString(enemyMeta.resistPhys);
            break;
            case "resistMag":
				result = HumanBase.Resistance.convertToString(enemyMeta.resistMag);
            break;
            default:
                result = "UnknownParam";
            break;
        }
        
        return result;
    }

    string processingObject(RichTextParser.tagDescription tag, TowerBase tower, TowerDescript towerMeta){
        string result = string.Empty;
        string param = getTagParameter(tag, "type");
        switch (param) {	
            case "damage":
				result = updateWithSkilltree ? tower.upgradedDamage.ToString() : towerMeta.damage.ToString();              
            break;
            case "speed":
				// Maps the upgraded reload time, or the meta speed, to a localized speed band.
				result = updateWithSkilltree ? convertSpeedToStr(tower.upgradedReloadTime) : convertSpeedToStr(towerMeta.speed);              
            break;
        	case "speedNumeric":
            case "speednumeric":
				// The numeric speed is rounded up to a whole number.
				result = updateWithSkilltree ? UnityEngine.Mathf.CeilToInt(tower.upgradedReloadTime).ToString() : UnityEngine.Mathf.CeilToInt(towerMeta.speedNumeric).ToString("0");	
			break;
            case "cost":
				result = updateWithSkilltree ?  tower.upgradedCost.ToString() : towerMeta.cost.ToString();               
			break;
			case "buffDuration":
			case "buffduration":
                CastTower resTower = tower as CastTower;
				result = towerMeta.buffDuration.ToString();
				// Towers whose meta name contains "Demonessa" show the upgraded charm duration,
				// with up to two decimals.
				if(towerMeta.name.Contains("Demonessa")){
					result = updateWithSkilltree ? (resTower as DemonessTower).upgradedCharmDuration.ToString("0.##") : towerMeta.buffDuration.ToString("0.##");
				} 
			break;
            case "poisonDamage":
            case "poisondamage":
				PoisonMageTower poisonMageTower = tower as PoisonMageTower;
				result = towerMeta.poisonDamage.ToString();
			break;
			case "poisonDuration":
            case "poisonduration":
				PoisonMageTower poisonMageTower1 = tower as PoisonMageTower;
				result = updateWithSkilltree ? poisonMageTower1.upgradedPoisonDuration.ToString() : towerMeta.poisonDuration.ToString();
			break;
			case "icePercent":
            case "icepercent":
				IceMageTower iceMageTower = tower as IceMageTower;
				// A fraction shown as a percent, so 0.25 gives 25.
				result = (towerMeta.icePercent * 100f).ToString();
            break;
            case "iceDuration":
            case "iceduration":
				IceMageTower iceMageTower1 = tower as IceMageTower;
				result = updateWithSkilltree ? iceMageTower1.upgradedIceDuration.ToString() : towerMeta.iceDuration.ToString();
            break;
            case "corruptionPercent":
            case "corruptionpercent":
                CastTower purpleCastTower = tower as CastTower;
				result = updateWithSkilltree ? (purpleCastTower.upgradedAbilityPower * 100).ToString("0.##") : (towerMeta.corruptionPercent * 100).ToString("0.##");
            break;
            case "slowPercent":
            case "slowpercent":
				DemonessTower demonessTower = tower as DemonessTower;
				// Shows the remaining share as a percent, so 0.75 gives 25.
				result = (100f - (towerMeta.slowPercent * 100f)).ToString();
            break;
            default:
                result = "UnknownParam";
            break;
        }

        return result;
    }

    /// <summary>
    /// Named keys combine or format counters; any other name is read from the counter of that name.
    /// </summary>
    void processingStatistic(RichTextParser.tagDescription tag){
        string value = string.Empty;
        string stat_name = getTagParameter(tag, "name");
        switch (stat_name) {	
			case "gold":
                {
					// Gold is the sum of the monster, pre-wave and sell counters.
					int gold_value = StatisticsController.instance.getCounterValue(StatisticsController.Counters.GoldGainFromMonster)
											+ StatisticsController.instance.getCounterValue(StatisticsController.Counters.GoldGainFromPrewave)
											+ StatisticsController.instance.getCounterValue(StatisticsController.Counters.GoldGainFromSell);

					value = gold_value.ToString();
                }
            break;
            case "stars":
                {
					value = StatisticsController.instance.TotalStars.ToString();
                }
            break;
			case "souls":
	                {
						int soul_value = StatisticsController.instance.getCounterValue(StatisticsController.Counters.SoulGain);
						value = soul_value.ToString();
	                }
			break;
            case "kills":
                {
					int kills_value = StatisticsController.instance.getMonsterKill();
                    value = kills_value.ToString();
                }
            break;
            case "spentTime":
                {
					int secondsSpent = StatisticsController.instance.getCounterValue(StatisticsController.Counters.TimeSpendCommon);
					int hous = 0;
					int minutes = 0;
					if(secondsSpent > 0){
						hous = secondsSpent / 3600;
						// Under an hour, minutes count from zero; from an hour on, they are what
						// remains past whole hours, so 3725 seconds give 1 and 2.
						minutes = hous == 0 ? secondsSpent / 60 : (secondsSpent % 3600) / 60;
					}

					value = string.Format("{0} {1} {2} {3}", hous.ToString(), TheGame.localization.getLocalizedString("[Stat/Hours]"), minutes.ToString(), TheGame.localization.getLocalizedString("[Stat/Minutes]"));
                }
            break;
            default:
					value = StatisticsController.instance.getCounterValue(stat_name).ToString();
            break;
        }
        withdrawObject(value);
    }

	void processingAchievement(RichTextParser.tagDescription tag){
		string value = string.Empty;
		string achieveName = getTagParameter(tag, "name");
		// Shows the stat_count of the achievement whose ident equals name.
		value = Achievements.instance.ToList().Find(obj => obj.ident == achieveName).stat_count.ToString();
		withdrawObject(value);
	}

    /// <summary>
    /// Shows the gain so far over the skill's first value and the next level's extra gain as "so
    /// far+next". A zero part is left out, and if both are zero the text is empty. For example,
    /// first value 0.1, current 0.15 and next 0.2 with type percent give "5+5%".
    /// </summary>
    void processingSkill(RichTextParser.tagDescription tag){
        string value = string.Empty;
        string skillName = getTagParameter(tag, "name");
        string type = getTagParameter(tag, "type");
		string reverseValue = getTagParameter(tag, "reverseValue");
        float currentValue = SkillTreeController.instance.getSkillValue(skillName);
        float skillMetaCurrentValue = SkillTreeController.instance.getSkill(skillName).skillFirstValue;
        float skillNextValue = SkillTreeController.instance.getSkillValueForNextLevel(skillName);
        // These are absolute differences, so a skill whose value falls shows the same as one that
        // rises.
        float fractionNext = UnityEngine.Mathf.Abs(skillNextValue - currentValue);
        float fractionSkills = Math.Abs(currentValue - skillMetaCurrentValue);
        float metaValue = SkillTreeController.instance.getSkill(skillName).skillFirstValue;
        // Percent mode scales each part by 100, with at most one decimal.
        if (type == "percent") {
            if (fractionNext > 0) {
                if (fractionSkills > 0) {
                    value = string.Format("{0:0.#}+{1:0.#}%", (fractionSkills * 100), (fractionNext * 100));
                } else {
                    value = string.Format("{0:0.#}%", (fractionNext * 100));
                }
            } else if (fractionSkills > 0) {
				value = string.Format("{0:0.#}%", (fractionSkills * 100));
            }
        } else if (fractionNext > 0) {
            if (fractionSkills > 0) {
                value = string.Format("{0}+{1}", fractionSkills, fractionNext);
            } else {
                value = string.Format("{0}", fractionNext);
            }
        } else if (fractionSkills > 0) {
            value = string.Format("{0}", fractionSkills);
        }
        withdrawObject(value);
    }

    /// <summary>
    /// Signed gain from firstValue: value minus firstValue when reversValue is false, else the
    /// reverse.
    /// </summary>
    float getFraction(float value, float firstValue, bool reversValue = true){
        if (!reversValue) {
            return value - firstValue;
        } else {
            return firstValue - value;
        }
    }

    #endregion

    string getTagParameter(RichTextParser.tagDescription tag, string paramName){
        if (tag.parameters.ContainsKey(paramName)){
            return tag.parameters[paramName];
        } else {
            return null;
        }
    }

    /// <summary>
    /// Drops by one scaled line of the current format plus indent, returns to the line start, and
    /// records the finished line's width before clearing it.
    /// </summary>
    void nextString(int indent = 0){
		verticalOffset += getHeightOffset() + indent;
        horizontalOffset = 0;
        checkMaxWidth();
        currentString.Clear();
    }

    float getCurrentStringWidth(){
        float currentWidth = 0;
        Array.ForEach(currentString.ToArray(), delegate(UnityEngine.GameObject input) {
            currentWidth += input.renderer.bounds.size.x;
        });
        return currentWidth;
    }

    float checkMaxWidth(){
        if (width == 0) {
            float currentWidth = getCurrentStringWidth();
            maxWidth = UnityEngine.Mathf.Max(maxWidth, currentWidth);
        }
        return maxWidth;
    }

    /// <summary>
    /// Splits into alternating runs of non-spaces and spaces, keeping both; a lone space becomes
    /// two. For example, "a b  c" gives "a", "  ", "b", "  ", "c".
    /// </summary>
    string[] splitString(string str){
        bool isSpaces = false;
        List<string> resultString = new List<string>();
        string setelem = string.Empty;
		addStr additionFunc = (ref List<string> strList, ref string strToAdd) => {
			strToAdd = strToAdd == " " ? "  " : strToAdd;
			if (strToAdd != string.Empty)
				strList.Add (strToAdd);
			strToAdd = string.Empty;
		};

        foreach (char character in str) {
            if (character == ' ') {
                if (!isSpaces) {
                    additionFunc(ref resultString, ref setelem);
                    isSpaces = true;
                }
                setelem += " ";
            } else {
                if (isSpaces) {
                    additionFunc(ref resultString, ref setelem);
                    isSpaces = false;
                }
                setelem += character;
            }
        }
        additionFunc(ref resultString, ref setelem);
        return resultString.ToArray();
    }

    /// <summary>
    /// Bands: up to 1.5 is very high, up to 2.5 high, up to 4 average, up to 6 slow, and above that
    /// very slow; 3 gives average.
    /// </summary>
    string convertSpeedToStr(float speed){
        string valueSpeed = "unknown";
        if (speed <= 1.5) valueSpeed = "[speed/VeryHigh]";
        if (speed > 1.5 && speed <= 2.5) valueSpeed = "[speed/High]";
        if (speed > 2.5 && speed <= 4) valueSpeed = "[speed/Average]";
        if (speed > 4 && speed <= 6) valueSpeed = "[speed/Slow]";
        if (speed > 6) valueSpeed = "[speed/VerySlow]";

        
        return TheGame.localization.getLocalizedString(valueSpeed);
    }

    /// <summary>
    /// Scaled for line breaks, unscaled for the final line that is added into height.
    /// </summary>
    float getHeightOffset(bool withMod = true){
        return(float)textFormat.size * (withMod ? heightOffsetMod: 1f);
    }
}
