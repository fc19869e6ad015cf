using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using DarkTonic.MasterAudio;

public class CrossPromo : MonoBehaviour {
    private enum SERVER
    {
        none,
        loading,
        complete,
        error
    }

    #region SettingsForClient

    /// <summary>
    /// Loading from local assets settings
    /// </summary>
    bool IsLocal = false;

    /// <summary>
    /// Activation System crosspromo
    /// </summary>
    /// 
    public bool IsActive = true;

    /// <summary>
    /// Current settings crosspromo file
    /// </summary>
    private CrossPromoModel GetCrossPromo { get; set; }
    
    /// <summary>
    /// Instance CrossPromo static component
    /// </summary>
    private static CrossPromo _instance;
    public static CrossPromo Instance
    {
        get
        {
            return _instance;
        }
    }

    #endregion

    #region Settings Crosspromo


    /// <summary>
    /// Start Awake class 
    /// </summary>
    void Awake()
    {
        // Any crosspromo value containing "none" turns the system off before _instance is set, so
        // Instance stays null for this object.
        if (SavesManager.getI.F2PSettings.crosspromo.Contains("none"))
        {
            IsActive = false; return;
        }

        _instance = this;
        DontDestroyOnLoad(this);

        print("[CrossPromo] Loading settings");
        // Values other than "server" and "client" leave GetCrossPromo unset, so the image and
        // settings getters return null.
        switch (SavesManager.getI.F2PSettings.crosspromo)
        {
            case "server":
                StartCoroutine(WWWLoadingSettingsPromo(SavesManager.getI.F2PSettings.crosspromo_server_json_url));
                break;
            case "client":
                LoadingClientCrosspromo();
                break;
            case "none":
                break;
        }
    }

    /// <summary>
    /// Get settings from Client
    /// </summary>
    void LoadingClientCrosspromo()
    {
        print("[CrossPromo] Loading Client Crosspromo");
        GetCrossPromo = SavesManager.getI.CrossPromoSettings;
        print(GetCrossPromo);
        // Settings Local file Settings Directory = FOLDER ASSET RES
        IsLocal = true;
    }

    #region support

    /// <summary>
    /// Runs only after the server JSON is saved. Queues a download for each listed image not yet on
    /// disk, so images already cached are never fetched again.
    /// </summary>
    void LoadingServerCrosspromo()
    {
        print("[CrossPromo] Loading Server Crosspromo");

        List<ServerPromoPath> listFilesPath = new List<ServerPromoPath>();

        if (GetCrossPromo != null && GetCrossPromo.promo != null && GetCrossPromo.promo.Count > 0)
        {
            foreach (Promo p in GetCrossPromo.promo)
            {
                // Names that resolve outside the cache folder (such as ones holding "..") are
                // skipped, never downloaded.
                if (!IsInsideFolder(GetFolderPath(), p.name))
                {
                    Debug.LogError("[CrossPromo] invalid file name: " + p.name);
                    continue;
                }

                string fullPath = GetFilePath(p.name);

                if (!Directory.Exists(GetFolderPath()))
                {
                    Directory.CreateDirectory(GetFolderPath());
                }

                if (File.Exists(fullPath))
                {
                    print("[CrossPromo] file found");
                }
                else
                {
                    print("[CrossPromo] file not found");
                    listFilesPath.Add(new ServerPromoPath(p.pathURL, p.name));
                }
            }

            if (listFilesPath.Count > 0)
            {
                for (int i = 0; i < listFilesPath.Count; i++)
                {
                    StartCoroutine(WWWLoadingImagesPromo(listFilesPath[i]));
                }
            }
        }
        else
        {
            // Reached when the saved settings hold no promo entries. The exception escapes out of
            // the settings coroutine.
            throw new System.Exception("GetCrosspromo = null");
        }
    }

    void LoadingLocalCrosspromo()
    {
        print("[CrossPromo] Loading Local Crosspromo");
    }


    class ServerPromoPath
    {
        public ServerPromoPath(string _url, string _name)
        {
            url = _url;
            name = _name;
        }

        public string url { get; set; }
        public string name { get; set; }
    }
    #endregion


    #region WWW Server

    /// <summary>
    /// Writes the downloaded settings to persistentDataPath/crosspromo/crosspromo.json before
    /// reading SavesManager.CrossPromoSettings, so that read can pick up the new file.
    /// </summary>
    IEnumerator WWWLoadingSettingsPromo(string path)
    {
        using (WWW www = new WWW(path))
        {
            yield return www;
            if (string.IsNullOrEmpty(www.error))
            {
                byte[] bytes = www.bytes;
                
                
                string p = Path.Combine(Application.persistentDataPath, crossFolder);

                if (!Directory.Exists(p))
                {
                    Directory.CreateDirectory(p);
                }

                p = Path.Combine(p, "crosspromo.json");
                File.WriteAllBytes(p, bytes);

                GetCrossPromo = SavesManager.getI.CrossPromoSettings;
                print(GetCrossPromo);

                LoadingServerCrosspromo();
            }
            else
            {
                Debug.LogError(www.error);
            }

            www.Dispose();
        }
    }

    /// <summary>
    /// The image URL is the promo pathURL joined with the file name. The folder check is repeated
    /// here, before the write.
    /// </summary>
    IEnumerator WWWLoadingImagesPromo(ServerPromoPath ppath)
    {
        string path = Path.Combine(ppath.url, ppath.name);

        using (WWW www = new WWW(path))
        {
            yield return www;
            if (string.IsNullOrEmpty(www.error))
            {
                byte[] bytes = www.bytes;

                string p = Path.Combine(Application.persistentDataPath, crossFolder);
                if (IsInsideFolder(p, ppath.name))
                {
                    p = Path.Combine(p, ppath.name);
                    File.WriteAllBytes(p, bytes);
                }
                else
                {
                    Debug.LogError("[CrossPromo] invalid file name: " + ppath.name);
                }
            }
            else
            {
                Debug.LogError(www.error);
            }

            www.Dispose();
        }
    }
    #endregion

    void NotLoading()
    {
        print("QuavoTo [CrossPromo] not loading, destroy this object");
        Destroy(this);
    }

    #endregion

    #region Get Saved Settings

    /// <summary>
    /// Prefers the saved server copy and falls back to the bundled Resources asset (crosspromo,
    /// named without its extension), which must exist or ToString throws.
    /// </summary>
    public static CrossPromoModel GetSaved()
    {
        Debug.Log("[CrossPromo] GetSaved");
        CrossPromoModel model_settings = null;
        
        // Load from server settings file;
        if (File.Exists(Application.persistentDataPath + "/crosspromo/crosspromo.json"))
        {
            string save_path = File.ReadAllText(Application.persistentDataPath + "/crosspromo/crosspromo.json");
            model_settings = JsonUtility.FromJson<CrossPromoModel>(save_path);
        }
        // Otherwise load from resource settings file
        else
        {
            string resource_path = Resources.Load<TextAsset>("crosspromo").ToString();
            model_settings = JsonUtility.FromJson<CrossPromoModel>(resource_path);
        }
        return model_settings;
    }

    #endregion

    /// <summary>
    /// Returns a fresh texture on every call, or null when the type, promo or file is missing.
    /// Lookup errors are logged, not thrown.
    /// </summary>
    public Texture2D GetPromoImage(string promo_type)
    {
        if (GetCrossPromo == null || GetCrossPromo.promo == null || GetCrossPromo.promoSettings == null) return null;

        try
        {
            PromoSettings ps = GetCrossPromo.promoSettings.Find(f => f.type == promo_type);

            if (ps != null)
            {
                Promo p = GetCrossPromo.promo.Find(f => f.id == ps.promo_id);
                
                if (p != null)
                {
                    // A built player has no project folder: the client mode's images are assets.
                    if (IsLocal) return Resources.Load<Texture2D>(crossFolder + "/" + Path.GetFileNameWithoutExtension(p.name));
                    byte[] fileData = null;

                    if (IsInsideFolder(GetFolderPath(), p.name) && File.Exists(GetFilePath(p.name)))
                    {
                        fileData = File.ReadAllBytes(GetFilePath(p.name));
                    }

                    if (fileData != null)
                    {
                        // A 1x1 placeholder; LoadImage resizes it to the image's own size.
                        Texture2D texture = new Texture2D(1, 1, TextureFormat.RGBA32, false);
                        texture.LoadImage(fileData);
                        return texture;
                    }
                }
                else
                {
                    throw new System.Exception("Promo not found");
                }
            }
            else
            {
                throw new System.Exception("Settings not found, type incorrect");
            }
        }
        catch (System.Exception e)
        {
            Debug.LogException(e);
        }

        return null;
    }

    public Promo GetPromoSettings(string promo_type)
    {
        if (GetCrossPromo == null || GetCrossPromo.promo == null || GetCrossPromo.promoSettings == null) return null;

        try
        {
            PromoSettings ps = GetCrossPromo.promoSettings.Find(f => f.type == promo_type);

            if (ps != null)
            {
                Promo p = GetCrossPromo.promo.Find(f => f.id == ps.promo_id);
                return p;
            }
        }
        catch (System.Exception e)
        {
            Debug.LogException(e);
        }

        return null;
    }

    #region support manager settings
    /// <summary>
    /// Get Json path, server json or client json
    /// </summary>
    string assetsResPath = "Assets/Resources";
    string crossFolder = "crosspromo";

    /// <summary>
    /// Server status
    /// </summary>
    SERVER server_status = SERVER.none;

    /// <summary>
    /// The client mode's folder is the project path Assets/Resources (its images are loaded as
    /// assets), and the server mode's is persistentDataPath.
    /// </summary>
    string GetFolderPath()
    {
        string path = string.Empty;

        if (!IsLocal)
        {
            path = Path.Combine(Application.persistentDataPath, crossFolder);
        }
        else
        {
            path = Path.Combine(assetsResPath, crossFolder);
        }

        return path;
    }

    string GetFilePath(string file)
    {
        return Path.Combine(GetFolderPath(), file);
    }

    /// <summary>
    /// The trailing separator on root stops a sibling folder such as "crosspromoX" from passing the
    /// prefix check.
    /// </summary>
    private bool IsInsideFolder(string folder, string file)
    {
        string root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        string full = Path.GetFullPath(Path.Combine(folder, file));
        return full.StartsWith(root, System.StringComparison.Ordinal);
    }

    #endregion
}
