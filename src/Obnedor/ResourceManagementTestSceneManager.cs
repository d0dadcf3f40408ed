/*
 * Runs a test scene for the resource manager that is driven from the keyboard. D asks the manager
 * to refresh the resource list and prints the list on success. R prints the current list, W only
 * logs, and C turns each latest resource into a copy of a template button. Clicking a copy loads
 * that resource, as text for one bundle name and as a texture otherwise, and appends the result to
 * the serialized lists. The path helpers walk local folders recursively, skip names listed in
 * withoutDir, and trim a download root from paths.
 */
using UnityEngine;
using System.Collections.Generic;
using Shanghai;

namespace Obnedor
{
  public class ResourceManagementTestSceneManager : SceneBase
  {
    [SerializeField]
    string downloadUrlRoot;

    [SerializeField]
    SimpleButton baseBtn;

    [SerializeField]
    string latestVersion = "0.0.1.a";

    List<SimpleButton> btns = new List<SimpleButton>();

    [SerializeField]
    List<Texture> tex = new List<Texture>();

    [SerializeField]
    List<TextAsset> ta = new List<TextAsset>();

    void Start()
    {
      StartCoroutine(FadeIn());
      // The template stays hidden; CreateResourceButton clones it and activates only the copies.
      if (baseBtn != null)
        baseBtn.Deactivate();
    }

    void Update()
    {
      if (Input.GetKeyDown(KeyCode.D))
      {
        // The boolean this call returns is only logged; the list is printed from the callback, and
        // only when the update reports success.
        bool param = Shanghai.ResourceManager.UpdateResourceList(result =>
                                      {
                                        if (result == true)
                                        {
                                          ShowResourceList();
                                        }
                                        else
                                        {
                                          Debug.Log("Downlodad error");
                                        }
                                      }
                                     , false
                                    );
        Debug.Log("updage:" + param);
      }
      if (Input.GetKeyDown(KeyCode.R))
      {
        ShowResourceList();
      }
      if (Input.GetKeyDown(KeyCode.W))
      {
        SetDebugResourceList();
      }
      if (Input.GetKeyDown(KeyCode.C))
      {
        CreateResourceButton();
      }
    }
    void ShowResourceList()
    {
      Debug.Log("ShowResourceList()");

      // Without a valid list, nothing is logged beyond the heading line.
      if (Shanghai.ResourceManager.isValidityList == true)
      {
        ResourceList resourceList = Shanghai.ResourceManager.GetResourceList();

        Debug.Log("LatestResourceRoot = " + string.Format("{0}", resourceList.LatestResourceRoot));

        Debug.Log("LatestResource = ");
        foreach (string resource in resourceList.LatestResource)
        {
          Debug.Log(resource);
        }

        Debug.Log("ChangeResource");
        foreach (string resource in resourceList.ChangeResource)
        {
          Debug.Log(resource);
        }
      }

    }
    void SetDebugResourceList()
    {
      Debug.Log("SetDebugResourceList()");
    }

    /// <summary>
    /// パスからダウンロードURLのルートと先頭の区切り文字を除いたリソース名を返す
    /// </summary>
    string GetResourceFileName(string path)
    {
      // Empty input returns null. Replace strips every occurrence of the root, not just a leading
      // one, and then at most one leading slash or backslash is dropped. With root "res" and path
      // "res/img/a.png", the result is "img/a.png".
      if (string.IsNullOrEmpty(path) == true)
      {
        return null;
      }

      if (string.IsNullOrEmpty(downloadUrlRoot) == false)
      {
        path = path.Replace(downloadUrlRoot, string.Empty);
      }

      if (path.StartsWith("/") || path.StartsWith("\\"))
      {
        path = path.Substring(1, path.Length - 1);
      }

      return path;
    }

    string[] withoutDir = new string[] { ".git" };

    /// <summary>
    /// フォルダ内にあるファイルのパスを再帰的に取得する
    /// </summary>
    /// <param name="path">フォルダのパス</param>
    List<string> GetFiles(string path)
    {
      List<string> list = new List<string>();

      // A path that is not an existing folder yields an empty list. Subfolders are walked before
      // the folder's own files are added, so files in deeper folders come first in the result.
      if (CheckDir(path) == true)
      {

        var dirs = System.IO.Directory.GetDirectories(path);

        if (dirs != null || dirs.Length > 0)
        {
          foreach (string tmp in dirs)
          {
            if (IsWithoutDir(tmp) == false)
            {
              list.AddRange(GetFiles(tmp));
            }
          }
        }

        var files = System.IO.Directory.GetFiles(path);

        if (files != null || files.Length > 0)
        {
          foreach (string tmp in files)
          {
            list.Add(tmp);
          }
        }
      }

      return list;
    }

    bool IsWithoutDir(string path)
    {
      // Anything that is not an existing directory counts as excluded, so GetFiles never recurses
      // into it.
      if (CheckDir(path) == false)
      {
        return true;
      }

      if (withoutDir == null || withoutDir.Length == 0)
      {
        return false;
      }

      string name = GetFolderName(path);

      foreach (string tmp in withoutDir)
      {
        if (name.Equals(tmp) == true)
        {
          return true;
        }
      }
      return false;
    }

    bool CheckDir(string path)
    {
      if (string.IsNullOrEmpty(path) == true)
      {
        return false;
      }

      return System.IO.Directory.Exists(path);
    }

    string GetFolderName(string path)
    {
      // Only a backslash counts as a separator, and a match at position 0 is ignored. "a\b\.git"
      // gives ".git", while a path with no later backslash is returned whole.
      int index = path.LastIndexOf("\\");

      if (index > 0)
      {
        path = path.Substring(index + 1, path.Length - index - 1);
      }

      return path;
    }

    /// <summary>
    /// ファイルパスから、フォルダパスを返す
    /// </summary>
    string GetDirPath(string path)
    {
      return System.IO.Path.GetDirectoryName(path);
    }

    /// <summary>
    /// ファイルパスから、ファイル名を返す
    /// </summary>
    string GetFileName(string path)
    {
      return System.IO.Path.GetFileName(path);
    }

    public void OnTitle()
    {
      SceneChange("Title", true);
    }

    void CreateResourceButton()
    {
      Debug.Log("CreateResourceButton()");

      if (Shanghai.ResourceManager.isValidityList == false)
      {
        Debug.Log("ResourceList is Empty");
        return;
      }

      ResourceList list = Shanghai.ResourceManager.GetResourceList();

      if (list.LatestResource.Count == 0)
      {
        Debug.Log("ResourceList is Empty");
        return;
      }

      if (baseBtn == null)
      {
        Debug.Log("baseBtn is null");
        return;
      }

      foreach (SimpleButton btn in btns)
      {
        Destroy(btn.gameObject);
      }

      // tex is emptied, so textures loaded through an earlier set of buttons are dropped; ta keeps
      // its contents.
      tex.Clear();

      // offset grows by each copy's height before it is applied, so the copies stack downward.
      // With 40-high buttons they sit at -40, -80 and -120.
      float offset = 0;



      foreach (string path in list.LatestResource)
      {
        SimpleButton baseTmp = baseBtn.gameObject.DuplicateGameObject<SimpleButton>();
        offset += baseTmp.widget.height;

        baseTmp.ly = -offset;
        baseTmp.onClick = OnResourceButton;
        UILabel label = baseTmp.widget as UILabel;
        if (label == null)
        {
          Debug.Log("label is null");
        }
        else
        {
          label.text = path;
        }

        // The resource path becomes the object name, which OnResourceButton reads back to decide
        // what to load.
        baseTmp.name = path;
        baseTmp.Activate();
      }

    }

    void OnResourceButton(SimpleButton btn)
    {
      Debug.Log("OnResourceButton()");

      string res = btn.name;

      // Results are appended inside the load callbacks, so ta and tex change when ResourceManager
      // invokes those callbacks.
      if (res.Equals("SUService.unity3d"))
      {
        Shanghai.ResourceManager.LoadText(res, string.Empty, text =>
        {
          ta.Add(text);
        });
      }
      else
      {
        Shanghai.ResourceManager.LoadTexture(res, string.Empty, texture =>
        {
          tex.Add(texture);
        });

      }
    }
  }
}
