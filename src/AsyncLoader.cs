/*
 * Loads material textures in reference-counted batches and releases them again. loadTexture counts
 * requests per material and starts one asynchronous read for the first request only. asyncLoadTask
 * reads the bytes, then swaps them into the material's texture and fires onMaterialLoaded and the
 * caller's callbacks. unloadTexture lowers the count and blanks the texture when it reaches zero.
 * Wave events from WavesManager drive preloading and unloading of whole waves through each unit's
 * AsyncLoadableObject, and the first preload raises onPreloadDone.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Executors;

public class AsyncLoader : MonoBehaviour
{
	/// <summary>
	/// One texture request; callback is a multicast delegate, so later requests for a material
	/// still loading are appended to it.
	/// </summary>
	private class LoadTextureData
	{
		public LoadTextureData()
		{
		}

		public Material material
		{
			get;
			set;
		}

		public byte[] textureData
		{
			get;
			set;
		}

		public string materialName
		{
			get;
			set;
		}

		public int size
		{
			get;
			set;
		}

		public Action<Material> callback
		{
			get;
			set;
		}

		public ICompressedTextureLoader textureLoader
		{
			get;
			set;
		}
	}

	/// <summary>
	/// Carries the same read as asyncLoadTask in callable form; on failure Call logs the error and
	/// returns itself with textureData left null.
	/// </summary>
	private class LoadTextureTask : LoadTextureData, ICallable<LoadTextureData>
	{
		public LoadTextureTask(Material material, Action<Material> callback, ICompressedTextureLoader textureLoader, int size = 0)
		{
			this.material = material;
			this.materialName = material.name;
			this.callback = callback;
			this.textureLoader = textureLoader;
			this.size = size;
		}

		public LoadTextureData Call()
		{
			try
			{
				textureData = textureLoader.loadData(materialName, size);
			}
			catch (Exception e)
			{
				Debug.LogError(string.Format("Error when loading texture for material {0}", materialName));
				Debug.LogException(e);
			}

			return this;
		}
	}

	private ExecutionManager executionManager_;
	private ICompressedTextureLoader textureLoader_;
	private IStorage storage_;
	private ITextureQualityManager qualityManager_;
	private IDeviceInformation deviceInformation_;
	private BuildConfiguration buildConfiguration_;
	private int preloadCount_;

	public event Action onPreloadDone;
	public event Action<Material> onMaterialLoaded;

	/// <summary>
	/// Request count per material; an entry stays after dropping to zero, so a later loadTexture
	/// sees zero and loads again.
	/// </summary>
	private Dictionary<Material, int> loadedMaterials_ = new Dictionary<Material, int>();
	public Dictionary<Material, int> loadedMaterials { get { return loadedMaterials_; } }

	/// <summary>
	/// Loads started and not yet finished; a later request for the same material waits on them.
	/// </summary>
	private Dictionary<Material, LoadTextureData> loadingMaterials_ = new Dictionary<Material, LoadTextureData>();

	protected static AsyncLoader instance_;

	/// <summary>
	/// Found lazily by the scene object name "AsyncLoader" and cached; returns null while no such
	/// object exists.
	/// </summary>
	public static AsyncLoader instance
	{
		get
		{
			if (instance_ == null)
			{
				GameObject obj = GameObject.Find("AsyncLoader");
				if (obj != null)
				{
					instance_ = obj.GetComponent<AsyncLoader>();
				}
			}
			return instance_;
		}
	}

	private GameObject placeholders_;

	protected GameObject placeholders
	{
		get
		{
			if (placeholders_ == null)
			{
				placeholders_ = GameObject.Find("Placeholders");
			}
			return placeholders_;
		}
	}

	/// <summary>
	/// True until the first preload batch finishes; only loads started while it is true are counted
	/// in preloadCount_.
	/// </summary>
	private bool isPreload = true;

	void Awake()
	{
		string baseDir = null;

		buildConfiguration_ = TheGame.buildConfiguration;
		storage_ = new AndroidStorage();
		textureLoader_ = new KtxLoader(storage_);

		deviceInformation_ = new DeviceInformation();
		qualityManager_ = new TextureQualityManager(storage_, deviceInformation_, baseDir);
		executionManager_ = GetComponent<ExecutionManager>();
	}

	// Use this for initialization
	void Start()
	{
		if (WavesManager.instance != null)
		{
			Wave[] waves = WavesManager.instance.waves;
			if (waves.Length > 0)
			{
				Debug.Log("Preloading first wave...");
				// Subscribed before preloading so that every completion from this batch decrements
				// preloadCount_.
				onMaterialLoaded += new Action<Material>(handleOnMaterialLoaded);
				int count = preloadWave(waves[0]);
				// A wave with no non-mock sprites starts no loads, so the done event is raised
				// here instead of from handleOnMaterialLoaded.
				if (count == 0)
				{
					if (onPreloadDone != null)
						onPreloadDone();
				}
				foreach (WavesManager manager in WavesManager.instance.additionalWaveManager)
				{
					// Loads for the additional managers' first waves start while isPreload is
					// still true, so they join the same preload count.
					preloadWave(manager.waves[0]);
				}
			}
			WavesManager.instance.onWaveStartedEvent += onWaveStarted;
			foreach (WavesManager manager in WavesManager.instance.additionalWaveManager)
			{
				manager.onWaveStartedEvent += onWaveStarted;
			}
			WavesManager.instance.onRewindToSnapshot += onWaveRewind;
			WavesManager.instance.onBeforeWaveRewind += onBeforeWaveRewind;
		}
	}

	/// <summary>
	/// Runs once per completed load, including failed reads; at zero or below it unsubscribes
	/// itself, ends the preload phase and raises onPreloadDone.
	/// </summary>
	void handleOnMaterialLoaded(Material obj)
	{
		preloadCount_--;
		if (preloadCount_ <= 0)
		{
			Debug.Log("Preload done!");
			onMaterialLoaded -= new Action<Material>(handleOnMaterialLoaded);
			isPreload = false;
			if (onPreloadDone != null)
				onPreloadDone();
		}
	}

	void onImageLoaded(ICallable<LoadTextureData> finishedTask, Future<LoadTextureData> finishedFuture)
	{
		LoadTextureTask loadTask = finishedTask as LoadTextureTask;
		if (loadTask.textureData != null)
		{
			loadTask.textureLoader.replaceTexture(loadTask.material, loadTask.textureData);
		}
		else
		{
			Debug.Log("Can't load texture for material " + loadTask.material.name);
		}

		if (onMaterialLoaded != null)
			onMaterialLoaded(loadTask.material);

		if (loadTask.callback != null)
			loadTask.callback(loadTask.material);
	}

	Texture2D createEmptyTexture()
	{
		Texture2D texture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
		texture.name = "empty texture async loader";
		texture.wrapMode = TextureWrapMode.Clamp;
		texture.filterMode = FilterMode.Bilinear;
		texture.SetPixel(0, 0, new Color(0, 0, 0, 0));
		texture.Apply();

		return texture;
	}

	public void loadTexture(Material material, Action<Material> onDone = null, int size = 0)
	{
		if (loadedMaterials_ == null)
		{
			return;
		}

		int count = 0;
		loadedMaterials_.TryGetValue(material, out count);
		if (count == 0)
		{
			Debug.Log("Preloading material asynchronously for material " + material.name);

			// The loader later writes into the material's existing texture by its native ID, so a
			// 1x1 transparent texture is created when there is none yet.
			if (material.mainTexture == null)
			{
				material.mainTexture = createEmptyTexture();
				material.mainTexture.name = material.name;
			}


			// The requested size passes through the quality manager first, so the size in the file
			// path may differ from the argument.
			asyncLoadTask(new LoadTextureData { material = material, materialName = material.name, callback = onDone, size = qualityManager_.correctTextureSize(size), textureLoader = textureLoader_ });

			if (isPreload)
			{
				preloadCount_++;
			}
		}
		else if (onDone != null)
		{
			LoadTextureData loading;
			if (loadingMaterials_.TryGetValue(material, out loading))
				loading.callback += onDone;
			else
				onDone(material);
		}

		// Example: first call stores 1 and starts the load; a second call while loading appends
		// its callback and stores 2.
		loadedMaterials_[material] = ++count;
	}

	void asyncLoadTask(LoadTextureData taskData)
	{
		// Registered before queuing so that requests arriving during the read attach to this entry
		// instead of starting a second read.
		loadingMaterials_[taskData.material] = taskData;
		TheGame.taskQueue.executeAsyncTask(() => {
			try
			{
				// A throwing read leaves textureData null; the second delegate then logs it rather
				// than replacing the texture.
				taskData.textureData = taskData.textureLoader.loadData(taskData.materialName, taskData.size);
			}
			catch (Exception e)
			{
				Debug.LogError(string.Format("Error when loading texture for material {0}", taskData.materialName));
				Debug.LogException(e);
			}
		}, () => {
			// Removed before the callbacks run, so a callback that asks for the same material
			// takes the already-loaded path.
			loadingMaterials_.Remove(taskData.material);
			try
			{
				if (taskData.textureData != null)
				{
					taskData.textureLoader.replaceTexture(taskData.material, taskData.textureData);
				}
				else
				{
					Debug.Log("Can't load texture for material " + taskData.materialName);
				}

				// Raised even when the read failed, so preloadCount_ and each
				// AsyncLoadableObject's load counter still reach zero.
				if (onMaterialLoaded != null)
					onMaterialLoaded(taskData.material);

				if (taskData.callback != null)
					taskData.callback(taskData.material);
			}
			catch (Exception e)
			{
				Debug.LogError(string.Format("Error when loading texture for material {0}", taskData.materialName));
				Debug.LogException(e);
			}
		});
	}


	public void unloadTextureNow(Material material)
	{
		Texture2D emptyTexture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
		emptyTexture.name = "asyncloader unloadTextureNow";
		emptyTexture.SetPixel(0, 0, new Color(0, 0, 0, 0));
		emptyTexture.Apply();

		// The blank texture is assigned before the old one is destroyed, so the material never
		// points at a destroyed texture.
		Texture currentTexture = material.mainTexture;
		material.mainTexture = emptyTexture;
		if (currentTexture != null)
			DestroyImmediate(currentTexture);
	}

	public void unloadTexture(Material material)
	{
		if (loadedMaterials_ == null)
		{
			return;
		}

		int count = 0;

		if (!loadedMaterials_.TryGetValue(material, out count))
		{
			Debug.Log("Trying to unload material " + material.name + ", but it is not loaded.");
			return;
		}

		// Example: count 2 becomes 1 and nothing is freed; 1 becomes 0 and the texture is blanked;
		// a result below zero is logged and stored.
		loadedMaterials_[material] = --count;
		if (count == 0)
		{
			Debug.Log("Unload texture for material " + material.name);
			unloadTextureNow(material);
		}
		else if (count < 0)
		{
			Debug.LogError("Trying to unload texture that is already unloaded " + material.name);
		}
	}

	/// <summary>
	/// Returns the number of non-mock sprites queued by AsyncLoadableObject.preload, or 0 for
	/// objects without that component.
	/// </summary>
	public int preloadUnit(GameObject gameObject)
	{
		int result = 0;
		AsyncLoadableObject unit = gameObject.GetComponent<AsyncLoadableObject>();
		if (unit != null)
		{
			result = unit.preload();
		}

		return result;
	}

	int preloadDivision(Division division)
	{
		int result = 0;

		foreach (GameObject gameObject in division.units)
		{
			result += preloadUnit(gameObject);
		}

		return result;
	}

	int preloadWave(Wave wave)
	{
		int result = 0;

		foreach (Division division in wave.divisions)
		{
			result += preloadDivision(division);
		}

		return result;
	}

	int unloadUnit(GameObject gameObject)
	{
		int result = 0;
		AsyncLoadableObject unit = gameObject.GetComponent<AsyncLoadableObject>();
		if (unit != null)
		{
			result = unit.unload();
		}
		return result;
	}

	int unloadDivision(Division division)
	{
		int result = 0;
		foreach (GameObject gameObject in division.units)
		{
			result += unloadUnit(gameObject);
		}
		return result;
	}

	int unloadWave(Wave wave)
	{
		int result = 0;
		foreach (Division division in wave.divisions)
		{
			result += unloadDivision(division);
		}
		return result;
	}

	// -------------------------------------------------------------------------	

	void onWaveStarted(Wave wave)
	{
		// Uses the manager that is the wave's parent, so main and additional managers each preload
		// their own next wave.
		Wave nextWave = wave.transform.parent.GetComponent<WavesManager>().peekNextWave();

		if (nextWave != null) preloadWave(nextWave);
	}

	void onBeforeWaveRewind(int waveIndex)
	{
		// Unloads the main manager's current wave before the rewind unless it is in the
		// NoMoreWaves state; onWaveRewind then preloads the target wave.
		Wave currentWave = WavesManager.instance.waves[(WavesManager.instance.currentWave)];

		if (WavesManager.instance.State != WavesManager.StateType.NoMoreWaves && currentWave != null)
		{
			unloadWave(currentWave);
		}
	}

	void onWaveRewind(int index, WavesManager.WaveSnapshot snapshot)
	{
		preloadWave(WavesManager.instance.waves[index]);
	}

	void OnDestroy()
	{
		// Blanks every material with a positive count; clearing the dictionary afterwards makes
		// later loadTexture and unloadTexture calls return early.
		foreach (KeyValuePair<Material, int> kv in loadedMaterials_)
		{
			if (kv.Value > 0)
			{
				unloadTextureNow(kv.Key);
			}
		}

		loadedMaterials_ = null;
	}
}
