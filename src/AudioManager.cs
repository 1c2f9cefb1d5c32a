/*
 * Central sound service. At Awake it walks the inspector-filled SFX groups by reflection and
 * indexes each clip or clip list under a "group/field" key. playSound then resolves such a key, or
 * takes a clip directly, pulls a sound object from the sounds pool, places it and plays it at the
 * current SFX volume. The volume setters and the iTween-driven fades write to the pooled sources
 * or to the scene object named "Music". The chosen volumes are stored in StatisticsController and
 * read back at the end of Awake.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Reflection;

public class AudioManager : MonoBehaviour
{
    /// <summary>
    /// Each public field of this class is a group, and each public field inside a group becomes a
    /// map key in Awake. Renaming a field therefore changes the string that callers of playSound
    /// must pass.
    /// </summary>
    [Serializable]
    public class SFX
    {
        [Serializable]
        public class CommonSFX
        {
            public AudioClip buyTower = null;
            public AudioClip sellTower = null;
            public AudioClip ambientFighting = null;
            public AudioClip waveStart = null;
            public AudioClip damageRecieved = null;
            public AudioClip goldCollect = null;
            public AudioClip towerUpgrade = null;
        }
        [Serializable]
        public class LandmarksSFX
        {
            public AudioClip BubbleBlast = null;
            public AudioClip BubbleIdle = null;
            public AudioClip AltarIdle = null;
            public AudioClip AltarHurricane = null;
            public AudioClip AltarStormBase = null;
            public AudioClip AltarStormLightning = null;
            public AudioClip OilriverFire = null;
            public AudioClip DoorOpening = null;
            public AudioClip DoorClosing = null;
            public AudioClip ChestOpening = null;
            public AudioClip RiverFreezing = null;
            public AudioClip RiverUnfreezing = null;
            public AudioClip SnowRoad = null;
            public AudioClip BallistaShoot = null;
            public AudioClip BallistaReloading = null;
            public AudioClip Gong = null;
            public AudioClip JungleDoor = null;
            public AudioClip JungleLever = null;
        }
        [Serializable]
        public class UiSFX
        {
            public AudioClip uiButtonClick = null;
            public AudioClip uiCounter = null;
            public AudioClip uiStarAppearance = null;
            public AudioClip uiWindowOpen = null;
            public AudioClip uiWindowClose = null;
            public AudioClip uiElementSelect = null;
            public AudioClip uiBuy = null;
            public AudioClip uiBuildMenuOpen = null;
            public AudioClip uiTowerSelect = null;
            public AudioClip uiTipsPopup = null;
            public AudioClip uiAbilitySelect = null;
            public AudioClip uiWinWindowOpen = null;
            public AudioClip uiDefeatWindowOpen = null;
            public AudioClip uiCounterTotal = null;
            public AudioClip uiAbilityReady = null;
        }
        [Serializable]
        public class TowersSFX
        {
            public AudioClip GunArbaletShoot_1 = null;
            public AudioClip GunArbaletShoot_2 = null;
            public AudioClip GunArbaletShoot_3 = null;
            public AudioClip GunSniperShoot = null;
            public AudioClip GunGrenadeShoot = null;
            public AudioClip GunGrenadeHit = null;
            public AudioClip MageCast = null;
            public AudioClip MortarMortarShoot = null;
            public AudioClip MortarMortarHit = null;
            public AudioClip MortarNapalmHit = null;
            public AudioClip MortarTeslaShoot = null;
            public AudioClip BuffSlowCast = null;
            public AudioClip BuffDemonessaCast = null;
            public AudioClip BuffShapeshifterEffect = null;
            public AudioClip BuffCorruptCast = null;
            public AudioClip UnitsSceletonsSpawn = null;
            public AudioClip UnitsArchersSpawn = null;
            public AudioClip UnitsBansheeSpawn = null;
        }
        [Serializable]
        public class MobsSFX
        {
            public AudioClip Die1 = null;
            public AudioClip Die2 = null;
            public AudioClip Die3 = null;
            public AudioClip Fight1 = null;
            public AudioClip Fight2 = null;
            public AudioClip Fight3 = null;
            public AudioClip Fight3_Fist = null;
            public AudioClip Cast1 = null;
            public AudioClip Cast2 = null;
            public AudioClip Cast3 = null;
            public AudioClip ArchersShoot = null;
            public AudioClip FirearmsShoot = null;
            public AudioClip CloseAttack1 = null;
        }
        [Serializable]
        public class UnitsSFX
        {
            public AudioClip SceletonsDie = null;
            public AudioClip BansheeCry = null;
            public AudioClip HellboySpawn = null;
            public AudioClip HellboyHide = null;
            public AudioClip HellboyFight = null;
        }
        [Serializable]
        public class AbilitiesSFX
        {
            public AudioClip LightningCast = null;
            public AudioClip TeleportCast = null;
            public AudioClip TeleportEffect = null;
        }
        /// <summary>
        /// Each entry holds several takes. playSound picks one at random on each call, and Awake
        /// registers these entries whatever they contain, unlike single clips.
        /// </summary>
        [Serializable]
        public class VoiceoversSFX
        {
            public ClipArray TowersGunBuild;
            public ClipArray TowersSniperBuild;
            public ClipArray TowersSpammerBuild;
            public ClipArray TowersGrenadierBuild;
            public ClipArray TowersMageBuild;
            public ClipArray TowersFiremageBuild;
            public ClipArray TowersFrostmageBuild;
            public ClipArray TowersPoisonmageBuild;
            public ClipArray TowersMortarOrkBuild;
            public ClipArray TowersTeslaBuild;
            public ClipArray TowersArtilleryBuild;
            public ClipArray TowersNapalmBuild;
            public ClipArray TowersSlowBuild;
            public ClipArray TowersDemonessaBuild;
            public ClipArray TowersUnitsDarkknightBuild;
            public ClipArray UnitsHellboySpawn;
            public ClipArray UnitsHellboyHide;
            public ClipArray UnitsHellboyFight;
        }

        public CommonSFX commonSFX = null;
        public LandmarksSFX landmarksSFX = null;
        public UiSFX uiSFX = null;
        public TowersSFX towersSFX = null;
        public MobsSFX mobsSFX = null;
        public UnitsSFX unitsSFX = null;
        public AbilitiesSFX abilitiesSFX = null;
        public VoiceoversSFX voiceoversSFX = null;
    }
    public SFX sfx;

    /// <summary>
    /// Wrapper that lets a list of clips sit in one serialized field. playSound recognizes it by
    /// exact type.
    /// </summary>
    [Serializable]
    public class ClipArray
    {
        public AudioClip[] Clips;
    }

    protected static AudioManager instance_;
    /// <summary>
    /// Looks first for a scene object named "AudioManager", then falls back to instantiating the
    /// "AudioManager" prefab from Resources. It returns null if neither exists.
    /// </summary>
    public static AudioManager instance
    {
        get
        {            
            if (instance_ == null)
            {
                GameObject go = GameObject.Find("AudioManager");
                if (go != null)
                {
                    instance_ = go.GetComponent<AudioManager>();
                }
                else
                {
                    UnityEngine.Object res = Resources.Load("AudioManager");
                    if (res != null)
                    {
                        go = Instantiate(res) as GameObject;
                        // Instantiated copies get a "(Clone)" suffix, so the name is reset to let
                        // a later GameObject.Find locate it.
                        go.name = res.name;
                        instance_ = go.GetComponent<AudioManager>();
                    }
                }
            }
            return instance_;
        }
    }

    /// <summary>
    /// Keys look like "uiSFX/uiButtonClick". Values are either an AudioClip or a ClipArray, and the
    /// map is filled once in Awake.
    /// </summary>
    private Dictionary<string, object> soundsMap_ = new Dictionary<string, object>();

    /// <summary>
    /// Non-voice clips play 20% below the SFX volume: 1 becomes 0.8 and 0.5 becomes 0.4.
    /// </summary>
    private const float notVoicesVolumeReducePercent = 0.2f;

    private float sfxVolume_ = 1f;
    public float sfxVolume 
    {
        get { return sfxVolume_; }
        set
        {
            sfxVolume_ = value;
            // Pushes the raw volume to the pooled sound objects and stores it so the next Awake
            // restores it.
            PoolsAggregator.instance.soundsPool.applyToAll(x => x.GetComponent<AudioSource>().volume = sfxVolume_, true);
            StatisticsController.instance.SFXVolume = sfxVolume_;
        }
    }

    private float musicVolume_ = 0.5f;
    public float musicVolume
    {
        get { return musicVolume_; }
        set
        {
            musicVolume_ = value;
            GameObject go = GameObject.Find("Music");
            // Without a "Music" object the new value stays in memory but is neither applied nor
            // stored.
            if (go == null) return;
            AudioSource source = go.GetComponent<AudioSource>();
            source.volume = musicVolume_;
            StatisticsController.instance.MusicVolume = musicVolume_;
        }
    }

    /// <summary>
    /// An unknown key, or a ClipArray with no clips, plays nothing and raises no error.
    /// </summary>
    public void playSound(string audioClipName, GameObject soundParent, bool loop = false, bool sound2d = false, Vector3 position = new Vector3())
    {
        object obj = null;
        if (soundsMap_.TryGetValue(audioClipName, out obj))
        {
            AudioClip ac = null;
            if (obj.GetType( ) == typeof(AudioClip)) ac = (AudioClip)obj;
            else if (obj.GetType( ) == typeof(AudioManager.ClipArray))
            {
                AudioManager.ClipArray acs = (AudioManager.ClipArray)obj;
                if (acs.Clips.Length > 0)
                {
                    // The index falls in [0, Length), so each take is equally likely.
                    int rndIdx = new System.Random().Next(acs.Clips.Length);
                    ac = acs.Clips[rndIdx];
                }
            }

            // Unity's bool conversion is false for a null or destroyed clip, so nothing is played
            // in that case.
            if (ac) playSound(ac, soundParent, loop, sound2d, position);
        }
    }

    /// <summary>
    /// 3D sounds either follow soundParent, centred on it, or sit at position in world space, which
    /// defaults to the origin. 2D sounds leave the pooled object's transform as it was.
    /// </summary>
    public void playSound(AudioClip audioClip, GameObject soundParent, bool loop, bool sound2d = false, Vector3 position = new Vector3())
    {
        GameObject sound = PoolsAggregator.instance.soundsPool.getGameObject();
        if (!sound2d)
        {
            if (soundParent != null)
            {
                sound.transform.parent = soundParent.transform;
                sound.transform.localPosition = Vector3.zero;                
            } else {
                sound.transform.position = position;
            }
        }
        AudioSource source = sound.GetComponent<AudioSource>();
        source.clip = audioClip;
        source.loop = loop;        
        source.volume = sfxVolume_;
        // The match is case-sensitive: only clip names containing lowercase "voice" keep the full
        // volume.
        if (!audioClip.name.Contains("voice")) source.volume -= source.volume * notVoicesVolumeReducePercent;        
        source.Play();
    }

    /// <summary>
    /// Called by name as iTween's onupdate target with each interpolated value.
    /// </summary>
    private void fadeMusic(float volume) 
    {
        GameObject go = GameObject.Find("Music");
        if (go != null)
        {
            AudioSource source = go.GetComponent<AudioSource>();
            source.volume = volume;
        }
    }

    /// <summary>
    /// Tweens the music from musicVolume_ to 0 over delay seconds, ignoring time scale so it also
    /// runs while the game is paused. musicVolume_ itself is left unchanged.
    /// </summary>
    public void fadeSounds(float delay)
    {
        iTween.ValueTo(gameObject, iTween.Hash("from", musicVolume_,
                                                "to", 0f,
                                                "time", delay,
                                                "easetype", "linear",
                                                "onupdate", "fadeMusic",
                                                "ignoretimescale", true
                                                ));
    }

    /// <summary>
    /// Ramps every pooled source from sfxVolume_ down to 0 through fadeSFX.
    /// </summary>
    public void fadeInSFX(float delay)
    {
        iTween.ValueTo(gameObject, iTween.Hash("from", sfxVolume_,
                                                "to", 0f,
                                                "time", delay,
                                                "easetype", "linear",
                                                "onupdate", "fadeSFX",
                                                "ignoretimescale", true
                                                ));
    }

    /// <summary>
    /// Ramps every pooled source from 0 back up to sfxVolume_.
    /// </summary>
    public void fadeOutSFX(float delay)
    {
        iTween.ValueTo(gameObject, iTween.Hash("from", 0f,
                                                "to", sfxVolume_,
                                                "time", delay,
                                                "easetype", "linear",
                                                "onupdate", "fadeSFX",
                                                "ignoretimescale", true
                                                ));
    }

    /// <summary>
    /// Writes the tweened value straight to the pooled sources without touching sfxVolume_, so the
    /// stored setting survives a fade.
    /// </summary>
    private void fadeSFX(float newValue)
    {
        PoolsAggregator.instance.soundsPool.applyToAll(x => x.GetComponent<AudioSource>().volume = newValue, true);
    }	

    private void Awake()
    {
        // For each group field, for example commonSFX, every sub-field becomes a key such as
        // "commonSFX/buyTower". Dictionary.Add throws on a duplicate key, but field names are
        // unique within a type.
        FieldInfo [] SFXFields = typeof(SFX).GetFields();
        foreach (FieldInfo SFXField in SFXFields) 
        {
            //SFXField - commonSFX, landmarksSFX, uiSFX, towersSFX, mobsSFX
            FieldInfo type = typeof(SFX).GetField(SFXField.Name);
            object SFXFieldObj = type.GetValue(sfx);
            FieldInfo [] SFXFieldSubFields = type.FieldType.GetFields(); //buyTower, sellTower, ..., ambientFighting, waveStart
            foreach (FieldInfo SFXFieldSubField in SFXFieldSubFields)
            {
                string soundName = SFXField.Name + "/" + SFXFieldSubField.Name;
                if (SFXFieldSubField.FieldType == typeof(AudioClip))
                {
                    AudioClip ac = (AudioClip)SFXFieldSubField.GetValue(SFXFieldObj);
                    // Unassigned single clips are skipped, so their keys simply miss in playSound.
                    // Non-clip fields, meaning ClipArray, are added as they are.
                    if (ac != null) soundsMap_.Add(soundName, ac);
                } else {
                    soundsMap_.Add(soundName, SFXFieldSubField.GetValue(SFXFieldObj));
                }
            }
        }

        // The stored volumes replace the field initializers of 1 and 0.5.
        sfxVolume_ = StatisticsController.instance.SFXVolume;
        musicVolume_ = StatisticsController.instance.MusicVolume;
    }
}
