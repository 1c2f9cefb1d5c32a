/*
 * Static helpers for Unity game code, with no shared state between them. They cover vector and
 * angle math and transform and component lookup. They also copy sprites from a template, roll
 * random chances, snap a value to a sorted array of notches and choose a platform cache path. The
 * rest hash strings with MD5, decode base64, read entries from zip archives, and render a camera
 * into a texture.
 */
using System;
using System.IO;
using System.Collections.Generic;

using System.Text;
using System.Security.Cryptography;

using System.Runtime.Serialization.Formatters.Binary;

using UnityEngine;


using ICSharpCode.SharpZipLib.Zip;

public static class Utils
{
    public enum AttachMod
    {
        NearAsc,
        NearDesc,
        Near
    }

    /// <summary>
    /// Projects onto the XZ plane by dropping y.
    /// </summary>
    public static Vector3 To2D(Vector3 vector)
    {
        return new Vector3(vector.x, 0, vector.z);
    }

    /// <summary>
    /// C# % keeps the sign of the dividend, so -90 % 360 is -90 and adding 360 gives 270. An input
    /// of 720 gives 0, so results lie in [0, 360).
    /// </summary>
    public static float NormalizeDegrees(float degrees)
    {
        degrees = degrees % 360;
        if (degrees < 0)
        {
            degrees += 360;
        }

        return degrees;
    }

    /// <summary>
    /// Rotates the normalized initial vector about y by the slice angle times the index modulo the
    /// count. With 4 slices and index 5, that is 90 degrees, so forward becomes (1, 0, 0) times
    /// length. A piesCount of 0 makes the int modulo throw DivideByZeroException.
    /// </summary>
    public static Vector3 pieVector(int pieIndex, int piesCount, float length, Vector3 initialVector)
    {
        float pieAngle = 360.0f / piesCount;
        float rotationAngle = pieAngle * (pieIndex % piesCount);
        Quaternion rotation = Quaternion.Euler(0.0f, rotationAngle, 0.0f);
        Vector3 direction = (rotation * initialVector.normalized) * length;

        return direction;
    }

    public static Vector3 pieVector(int pieIndex, int piesCount, float length)
    {
        return pieVector(pieIndex, piesCount, length, Vector3.forward);
    }

    /// <summary>
    /// The child's old world position is treated as an offset from the parent. Parent (10, 0, 0),
    /// child (1, 2, 0) and y_offset 1 give (11, 3, 0). The rotation is copied from the parent.
    /// </summary>
    public static void addChild(GameObject parent, GameObject child, float x_offset = 0, float y_offset = 0, float z_offset = 0)
    {
        Vector3 parentPos = parent.transform.position;
        Vector3 childPos = child.transform.position;

        child.transform.parent = parent.transform;
        child.transform.rotation = parent.transform.rotation;
        child.transform.position = new Vector3(parentPos.x + childPos.x + x_offset,
                                               parentPos.y + childPos.y + y_offset,
                                               parentPos.z + childPos.z + z_offset);
    }

    public static void Move(GameObject go, float dx = 0, float dy = 0, float dz = 0)
    {
        Vector3 pos = go.transform.position;
        go.transform.position = new Vector3(pos.x + dx, pos.y + dy, pos.z + dz);
    }

    /// <summary>
    /// Each PackedSprite under target, target included, is matched by name against the direct
    /// children of template. A match copies the sprite data, size and local transform, with y
    /// raised by 100, and the sprite stays untagged and visible. An unmatched sprite is tagged Mock
    /// and its renderer disabled. Only matched sprites are returned.
    /// </summary>
    public static List<PackedSprite> copySprites(GameObject target, GameObject template)
    {
        PackedSprite[] targetSprites = target.transform.GetComponentsInChildren<PackedSprite>();
        List<PackedSprite> spritesCopy = new List<PackedSprite>();

        foreach (PackedSprite sprite in targetSprites)
        {
            bool anyTemplateMatch = false;
            for (int i = 0; i < template.transform.childCount; i++)
            {
                PackedSprite t_sprite = template.transform.GetChild(i).GetComponent<PackedSprite>();

                if (t_sprite == null)
                {
                    continue;
                }

                if (sprite.name == t_sprite.name)
                {
                    sprite.Copy(t_sprite);
                    sprite.Setup(t_sprite.width, t_sprite.height);
                    sprite.transform.localPosition = new Vector3(t_sprite.transform.localPosition.x, t_sprite.transform.localPosition.y + 100.0f, t_sprite.transform.localPosition.z);
                    sprite.transform.localRotation = t_sprite.transform.localRotation;
                    sprite.transform.localScale = t_sprite.transform.localScale;

                    spritesCopy.Add(sprite);
                    anyTemplateMatch = true;

                    if(sprite.playAnimOnStart)
                    {
                        sprite.PlayAnim(sprite.defaultAnim);
                    }

                    break;
                }
            }

            sprite.tag = anyTemplateMatch ? Tag.Untagged : Tag.Mock;
            sprite.renderer.enabled = anyTemplateMatch;

        }

        return spritesCopy;
    }

    /// <summary>
    /// World units per screen pixel horizontally: the world x span of the full pixel width divided
    /// by that width. A span of 10 units over 1000 pixels gives 0.01.
    /// </summary>
    public static float pixelInUnityPoint(Camera cam)
    {
        return (cam.ScreenToWorldPoint(new Vector3(cam.pixelWidth, 0, 0)).x - cam.ScreenToWorldPoint(Vector3.zero).x) / cam.pixelWidth;
    }

    /// <summary>
    /// Height of the camera's view in pixels, to turn screen points (y up) into GUI rects (y down).
    /// </summary>
    public static float GetScreenHeight(this Camera camera)
    {
        return camera.pixelHeight;
    }

    /// <summary>
    /// Round-trips through BinaryFormatter, so obj and everything it references must be
    /// serializable or Serialize throws.
    /// </summary>
    public static T DeepClone<T>(T obj)
    {
        using (var ms = new MemoryStream())
        {
            var formatter = new BinaryFormatter();
            formatter.Serialize(ms, obj);
            ms.Position = 0;

            return (T)formatter.Deserialize(ms);
        }
    }

    /// <summary>
    /// Pre-order depth-first traversal: the method runs on a parent before any of its children.
    /// </summary>
    public static void applyToAllObjectsRecursively(this Transform parent, Action<Transform> method)
    {
        method(parent);
        int childCount = parent.transform.GetChildCount();
        for (int i = 0; i < childCount; i++) 
        {
            Transform child = parent.transform.GetChild(i);
            applyToAllObjectsRecursively(child, method);
        }
    }

    /// <summary>
    /// Returns null for a null transform or when the component is absent.
    /// </summary>
    public static T bindObject<T>(this Transform obj) where T : Component
    {
        if (obj != null)
        {
            return bindObject<T>(obj.gameObject);
        }
        return null;
    }

    public static T bindObject<T>(this GameObject obj) where T : Component
    {
        T retComponent = null;
        if (obj != null)
        {
            retComponent = obj.GetComponent<T>();
        }
        return retComponent;
    }

    /// <summary>
    /// Without a parent, GameObject.Find searches the scene by name; with one, only the lookup
    /// under that parent is used.
    /// </summary>
    public static T bindObject<T>(string name, Transform parent = null) where T : Component
    {
        GameObject go = null;
        if (parent == null)
        {
            go = GameObject.Find(name);
        }
        else
        {
            Transform child = parent.FindChild(name);
            if (child != null)
            {
                go = child.gameObject;
            }
        }

        return bindObject<T>(go);
    }

    /// <summary>
    /// Random.Range with floats can return either bound. The action fires when the roll is at most
    /// condition. On the default range 1 to 100, a condition of 30 fires about 30% of the time, 100
    /// or more always fires, and below 1 never fires.
    /// </summary>
    private static bool executeRandomAction_(float minValue, float maxValue, float condition)
    {
        bool isExecute = false;
        if (UnityEngine.Random.Range(minValue, maxValue) <= condition)
        {
            isExecute = true;
        }

        return isExecute;
    }

    public static bool executeRandomAction(int condition)
    {
        return executeRandomAction_(1.0f, 100.0f, condition);
    }

    public static bool executeRandomAction(int minValue, int maxValue, int condition)
    {
        return executeRandomAction_(minValue, maxValue, condition);
    }

    public static bool executeRandomAction(float condition)
    {
        return executeRandomAction_(1.0f, 100.0f, condition);
    }

    public static bool executeRandomAction(float minValue, float maxValue, float condition)
    {
        return executeRandomAction_(minValue, maxValue, condition);
    }

    /// <summary>
    /// Depth-first, checking the object itself before its children; returns the first name match or
    /// null.
    /// </summary>
    public static GameObject getFirstGameObjectInChilds(this GameObject parentObject, string searchedObjectName)
    {
        if (parentObject.name == searchedObjectName)
        {
            return parentObject;
        }

        int childCount = parentObject.transform.GetChildCount();
        for (int i = 0; i < childCount; i++)
        {
            GameObject child = parentObject.transform.GetChild(i).gameObject;

            GameObject retObject = getFirstGameObjectInChilds(child, searchedObjectName);
            if (retObject != null)
            {
                return retObject;
            }
        }
        return null;
    }

    /// <summary>
    /// Finds the pair of neighbours that brackets value and picks one by mode. Near picks the
    /// closer neighbour, and ties go to the earlier index. NearAsc picks the larger neighbour and
    /// NearDesc the smaller. For ascending [0, 10, 20] and 14, Near gives 1, NearAsc 2 and NearDesc
    /// 1. Descending arrays mirror this: for [20, 10, 0] and 14, Near gives 1 and NearAsc 0. An
    /// empty array gives -1, and a value bracketed nowhere keeps index 0.
    /// </summary>
    public static int getNearestIdx(float[] notchArray, float value, AttachMod attachMod, bool ascending = true)
    {
        int retIdx = -1;
        for (int i = 0; i < notchArray.Length; i++)
        {
            if (retIdx == -1)
            {
                retIdx = i;
            }
            else
            {
                if(ascending)
                {
                    if((notchArray[i] > value && notchArray[i - 1] <= value) ||
                        ((i + 1) == notchArray.Length && value >= notchArray[i]) )
                    {
                        if (attachMod == AttachMod.Near)
                        {
                            retIdx = (Mathf.Abs(notchArray[i] - value) < Mathf.Abs(notchArray[i - 1] - value) ? i : i - 1);
                        }
                        else
                        {
                            retIdx = (attachMod == AttachMod.NearAsc ? i : i - 1);
                        }
                    }
                }

                if(!ascending)
                {
                    if((notchArray[i] < value && notchArray[i - 1] > value) ||
                        ((i + 1) == notchArray.Length && value <= notchArray[i]) )
                    {
                        if (attachMod == AttachMod.Near)
                        {
                            retIdx = (Mathf.Abs(notchArray[i] - value) < Mathf.Abs(notchArray[i - 1] - value) ? i : i - 1);
                        }
                        else
                        {
                            retIdx = (attachMod == AttachMod.NearDesc ? i : i - 1);
                        }
                    }
                }
            }
        }
        return retIdx;
    }

    /// <summary>
    /// An empty array yields 0.
    /// </summary>
    public static float getNearest(float[] notchArray, float value, AttachMod attachMod, bool ascending = true)
    {
        int idx = getNearestIdx(notchArray, value, attachMod, ascending);
        if (idx == -1)
        {
            return 0.0f;
        }

        return notchArray[idx];
    }

    /// <summary>
    /// The editor uses a relative "cache/" folder. On iPhone, "/Data" is stripped from dataPath,
    /// the path is cut at its last slash to reach the parent folder, and "/Library/Caches/" is
    /// appended. Other platforms get the literal initial value.
    /// </summary>
    public static string getWritablePath()
    {
        string cacheDirectory = "Noset";
        if (Application.isEditor)
        {
            return "cache/";
        }

        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            cacheDirectory = Application.dataPath.Replace("/Data", string.Empty);
            int idx = cacheDirectory.LastIndexOf("/");
            cacheDirectory = cacheDirectory.Substring(0, cacheDirectory.Length - (cacheDirectory.Length - idx));
            cacheDirectory += "/Library/Caches/";
        }

        return cacheDirectory;
    }

    /// <summary>
    /// Convert.ToString(b, 16) gives lowercase hex without a leading zero, so PadLeft(2) turns 0x0a
    /// into "0a". The 16-byte hash thus yields 32 characters.
    /// </summary>
    public static string MD5(string strToEncrypt)
    {
        UTF8Encoding ue = new UTF8Encoding();
        byte[] bytes = ue.GetBytes(strToEncrypt);

        MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
        byte[] hashBytes = md5.ComputeHash(bytes);

        string hashString = string.Empty;
        for (int i = 0; i < hashBytes.Length; i++)
        {
            hashString += System.Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
        }

        return hashString.PadLeft(32, '0');
    }

    /// <summary>
    /// Throws FormatException on malformed base64; the bytes are read as UTF-8.
    /// </summary>
    public static string decodeBase64(string base64string)
    {
        byte[] base64array = System.Convert.FromBase64String(base64string);
        return System.Text.Encoding.UTF8.GetString(base64array);
    }

    /// <summary>
    /// FindEntry is called with case-sensitive matching and returns -1 when no entry matches.
    /// </summary>
    public static bool fileExistsInZipFile(string zipFileName, string compressedFileName)
    {
        bool isFileExist = false;
        using (ZipFile inSpecialDownloadedFile = new ZipFile(zipFileName))
        {
            isFileExist = !(-1 == inSpecialDownloadedFile.FindEntry(compressedFileName, false));
        }

        return isFileExist;
    }

    /// <summary>
    /// Returns null when the entry is missing, is a directory, or its stored name differs from the
    /// requested one. If the stream ends early, the rest of the buffer stays zero.
    /// </summary>
    public static byte[] readFileFromZip(string zipFileName, string compressedFileName)
    {
        using (ZipFile inSpecialDownloadedFile = new ZipFile(zipFileName))
        {
            ZipEntry zipEntry = inSpecialDownloadedFile.GetEntry(compressedFileName);
            if (zipEntry != null && zipEntry.IsFile && zipEntry.Name == compressedFileName)
            {
                int size = (int)zipEntry.Size;
                using (var inStream = inSpecialDownloadedFile.GetInputStream(zipEntry))
                {
                    byte[] output = new byte[size];
                    // A single Read may return fewer bytes than size, so reading repeats until the
                    // buffer is full or the stream ends.
                    int readSize = 0;
                    while (readSize < size)
                    {
                        int chunk = inStream.Read(output, readSize, size - readSize);
                        if (chunk <= 0)
                        {
                            break;
                        }
                        readSize += chunk;
                    }
                    return output;
                }
            }
        }

        return null;
    }
    
    /// <summary>
    /// Renders the camera once into a temporary render texture at screen size, or the given size,
    /// divided by textureCompress using integer division. The pixels are then read into an RGB24
    /// texture. For example, 1920 by 1080 with textureCompress 2 gives 960 by 540, and
    /// textureCompress 0 throws DivideByZeroException. The caller owns the returned texture.
    /// </summary>
    public static Texture2D CreateScreenshot(Camera cam, int textureCompress, int? staticWidth = null, int? staticHeight = null, string screenShotName = "Screenshot")
    {
        int cameraWidth = staticWidth != null ? (int)staticWidth : Screen.width;
        int cameraHeight = staticHeight != null ? (int)staticHeight : Screen.height;

        // 24 is the depth buffer bit count.
        RenderTexture rt = new RenderTexture(cameraWidth / textureCompress, 
                                             cameraHeight / textureCompress, 24, 
                                             RenderTextureFormat.ARGB32);
        cam.targetTexture = rt;
        cam.Render();
        RenderTexture.active = rt;

        Texture2D screenShot = new Texture2D(cameraWidth / textureCompress, 
                                             cameraHeight / textureCompress, 
                                             TextureFormat.RGB24, false);
        screenShot.name = screenShotName;
        screenShot.ReadPixels(new Rect(0, 0, cameraWidth / textureCompress, cameraHeight / textureCompress), 0, 0);
        screenShot.Apply();
        // Clearing the active render texture and the camera target lets the camera draw to the
        // screen again.
        RenderTexture.active = null;
        cam.targetTexture = null;
        GameObject.Destroy(rt);

        return screenShot;
    }
}
