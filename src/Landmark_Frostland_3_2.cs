/*
 * Runs a recurring snowstorm that covers empty tower placeholders with drift objects and raises
 * the snowdrifts, and keeps that state in the wave manager's snapshots. A coroutine waits
 * hurricaneDelay, spawns the storm effect with a looping sound that fades in, closes the build
 * menu, disables empty placeholders and shows every snowdrift. After hurricaneDuration it fades
 * the sound out and destroys the effect. A snapshot records each drift's currentExitUnit and the
 * placeholders holding objects. A rewind restores these, and isRestarting_ makes the coroutine
 * restart its countdown.
 */
using UnityEngine;
using System.Collections;
using System.Linq;

public class Landmark_Frostland_3_2 : MonoBehaviour
{
    public class SnowDriftSnapshot
    {
        public GameObject[] placeholders { get; set; }
        public DriftState[] snowdrifts { get; set; }
    }
    
    public class DriftState
    {
        public SnowDrift drift;
        public int value;
    }
    
    public class DisabledPlaceholderInfo
    {
        public DisabledPlaceholderInfo(GameObject placeholder, string towerName, object extra)
        {
            this.placeholder = placeholder;
            this.towerName = towerName;
        }
        public GameObject placeholder { get; set; }
        public string towerName { get; set; }
    }
    
    public GameObject hurricaneEffect; 
    public GameObject[] snowdriftsGO;
 
    public float hurricaneDelay = 60.0f;
    public float hurricaneDuration = 10.0f;
    
    public GameObject placeholderDriftGO;

    private bool isRestarting_;
    
    /// <summary>
    /// This is the key under which snapshot data is stored in WaveSnapshot.extra.
    /// </summary>
    public string landmarkName { get { return "Landmark_Frostland_3_2"; } }

    void Start()
    {
        WavesManager.instance.onMakeSnapshot += onWaveSnapshot;
        WavesManager.instance.onRewindToSnapshot += onRewindToSnapshot;

        StartCoroutine("executeHurricane");
    }

    void onRewindToSnapshot(int waveIndex, WavesManager.WaveSnapshot waveSnapshot)
    {
        var snapshot = waveSnapshot.extra[landmarkName] as SnowDriftSnapshot;
        if (snapshot == null) return;

        // Drifts are matched to saved states by component reference; a drift without a saved state
        // keeps its current value. A snapshot with no drift data resets every drift to 0.
        if (snapshot.snowdrifts != null)
        {
            foreach (var drift in snowdriftsGO)
            {
                var snowdrift = drift.GetComponent<SnowDrift>();
                var state = snapshot.snowdrifts.FirstOrDefault(x => x.drift == snowdrift);
                if (state != null)
                {
                    snowdrift.currentExitUnit = state.value;
                }                
            }
        }
        else
        {
            foreach (var drift in snowdriftsGO)
            {
                var snowdrift = drift.GetComponent<SnowDrift>();
                snowdrift.currentExitUnit = 0;
            }
        }

        var placeholders = Placeholders.instance.stuffOnPlaceholders.ToArray();
        foreach (var placeholder in placeholders)
        {
            Destroy(placeholder);
        }
        
        // The saved placeholders get drift objects again after everything currently on
        // placeholders has been destroyed.
        foreach (GameObject placeholder in snapshot.placeholders)
        {
            disablePlaceholder(placeholder.GetComponent<BuildOrder>());
        }
        
        // Makes executeHurricane drop its current countdown and start a new full delay.
        isRestarting_ = true;
    }

    void onWaveSnapshot(WavesManager.WaveSnapshot waveSnapshot)
    {
        var extraSnapshot = new SnowDriftSnapshot();

        // Records the parent of each object on a placeholder, which is the placeholder itself;
        // ToArray below fixes the list at snapshot time.
        var placeholders = Placeholders.instance.stuffOnPlaceholders.Select(x => x.transform.parent.gameObject);

        var driftStates = from g in snowdriftsGO
                          select new DriftState { drift = g.GetComponent<SnowDrift>(), value = g.GetComponent<SnowDrift>().currentExitUnit };

        extraSnapshot.snowdrifts = driftStates.ToArray();
        extraSnapshot.placeholders = placeholders.ToArray();
        waveSnapshot.extra[landmarkName] = extraSnapshot;
    }

    void disablePlaceholder(BuildOrder placeholder)
    {
        var placeholderDrift = Instantiate(placeholderDriftGO) as GameObject;
        placeholderDrift.transform.parent = placeholder.transform;
        placeholderDrift.transform.localPosition = Vector3.zero;
        // Translate works in local space by default, so the drift sits 10 units along its own up
        // axis above the placeholder.
        placeholderDrift.transform.Translate(0,10,0);
    }
    
    IEnumerator executeHurricane()
    {
        while (true)
        {
            var startAt = Time.time + hurricaneDelay;
            // Waits in fixed-update steps, so a rewind can interrupt the countdown at any step.
            while (startAt > Time.time && !isRestarting_)
            {
                yield return new WaitForFixedUpdate();
            }

            if (isRestarting_)
            {
                isRestarting_ = false;
                continue;
            }

            GameObject hurricane = null;
            if (hurricaneEffect != null)
            {
                hurricane = Instantiate(hurricaneEffect) as GameObject;
            }
            AudioManager.instance.playSound("landmarksSFX/SnowRoad", hurricane, true, false);
            var audioSource = hurricane.transform.GetComponentInChildren<AudioSource>();
            audioSource.volume = 0;
            // Fades the storm sound from 0 to the SFX volume over one second at pitch 1.
            iTween.AudioTo(audioSource.gameObject, AudioManager.instance.sfxVolume, 1, 1);

            GUI_BuildMenu.instance.closeMenuWithCheck();

            var placeholders = FindObjectsOfType(typeof(BuildOrder)) as BuildOrder[];
            placeholders = System.Array.FindAll(placeholders, x => x.isPlaceholder);
            foreach (var placeholder in placeholders)
            {
                // A placeholder is skipped if it has a tower or already holds a drift; existing
                // drifts are found through the "(Clone)" suffix Unity adds to instantiated names.
                if (!placeholder.GetComponent<Placeholder>().hasTower && placeholder.transform.FindChild(placeholderDriftGO.name + "(Clone)") == null)
                    disablePlaceholder(placeholder);
            }

            foreach (var snowdrift in snowdriftsGO)
            {
                snowdrift.GetComponent<SnowDrift>().showSnowDrift();
            }

            // With the defaults of 60 and 10, the storm starts 60 s after the countdown begins. It
            // fades out during its final second and is destroyed 0.1 s after that, and the next 60
            // s countdown starts then.
            yield return new WaitForSeconds(hurricaneDuration - 1.0f);
            iTween.AudioTo(audioSource.gameObject, 0, 1, 1);
            yield return new WaitForSeconds(1f);
            audioSource.Stop();
            audioSource.loop = false;

            yield return new WaitForSeconds(0.1f);
            if (hurricane != null)
            {
                Destroy(hurricane.gameObject);
            }
        }
    }
}
