/*
 * Editor window that reports which prefabs and materials reference the assets selected in the
 * Project view. Analysis runs in a fixed order. Init empties all lists, and GetSelectItem records
 * each selected asset's path and GUID. GetAllPrefabs gathers the .prefab and .mat files under the
 * chosen search folder. CheckEveryPrefab then searches each file's text for each GUID and fills
 * _dicResPrefabs with lines naming the file and its hit count. OnGUI draws a folder browser for
 * choosing the search folder and, after an analysis, the results per asset plus the assets found
 * in no file.
 */
using UnityEngine;
using UnityEditor;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System;

public class TextureUICheckUtil : EditorWindow
{

    /// <summary>
    /// Search folder for the analysis; it starts as a project folder and is replaced with an
    /// absolute path by the browser's select buttons.
    /// </summary>
    private string _uiPerfabPath = "Assets/GameAssets/RawResources";

    /// <summary>
    /// Paths and GUIDs of the selected assets, kept index for index: _selectGUIDList[i] belongs to
    /// _selectPathList[i].
    /// </summary>
    private List<string> _selectPathList;
    private List<string> _selectGUIDList;
    /// <summary>
    /// Prefab and material files to be searched.
    /// </summary>
    private List<string> _prefabList;
    /// <summary>
    /// Filled while drawing and cleared right after it is shown, so it only holds entries for the
    /// current OnGUI call.
    /// </summary>
    private List<string> _resNotBeRefs;
    /// <summary>
    /// Maps a GUID to the lines describing the files that contain it.
    /// </summary>
    private Dictionary<string, List<string>> _dicResPrefabs;

    /// <summary>
    /// Search folder used by the last analysis, shown with the results; _uiPerfabPath may have
    /// changed since.
    /// </summary>
    private string _currentPerfabPath;

    Vector2 _scrollPos = Vector2.zero;
    Vector2 _resultScrollPos = Vector2.zero;
    private static float _widthWindow = 900;
    private static float _heightWindow = 900;



    string[] _childrenFolderPaths;
    string[] _childrenPrefabFilePaths;
    /// <summary>
    /// Folder shown by the browser. It starts as the process working directory and, being static,
    /// is shared by every open instance of this window.
    /// </summary>
    private static string _currentPath = Directory.GetCurrentDirectory();

    [MenuItem("Selrifen/ArtChecker/UI/查找资源引用")]
    public static void StartCheck()
    {
        EditorWindow.GetWindowWithRect(typeof(TextureUICheckUtil), new Rect(0, 0, _widthWindow, _heightWindow), true);
    }

    /// <summary>
    /// Lists the subfolders and prefab files of _currentPath; the argument only has to be non-empty
    /// and is not read otherwise.
    /// </summary>
    private void OpenFolder(string path)
    {
        if (!string.IsNullOrEmpty(path))
        {
            _childrenFolderPaths = Directory.GetDirectories(_currentPath);
            _childrenPrefabFilePaths = Directory.GetFiles(_currentPath, "*.prefab");
        }
    }

    private void ShowFolder()
    {
        // The browser is drawn only while some asset is selected in the Project view; otherwise an
        // error is logged on each OnGUI call.
        string path = AssetDatabase.GetAssetPath(Selection.activeObject);

        if (string.IsNullOrEmpty(AssetDatabase.GetAssetPath(Selection.activeObject)))
        {
            Debug.LogError("请先点击需要检查的图片");
        }
        else
        {
            // Re-read on every draw, so the listing follows changes on disk.
            OpenFolder(path);

            GUILayout.BeginHorizontal();
            GUILayout.Label(_currentPath);
            if (GUILayout.Button("返回上级", GUILayout.Width(200)))
            {
                // Moves one level up; the listing is read again at once.
                _currentPath = Directory.GetParent(_currentPath).FullName;
                OpenFolder(_currentPath);
            }
            GUILayout.EndHorizontal();

            // This scroll view keeps its own position; the result view below has _resultScrollPos.
            _scrollPos = GUILayout.BeginScrollView(_scrollPos, GUILayout.Height(300));
            for (int i = 0; i < _childrenFolderPaths.Length; i++)
            {
                GUILayout.BeginHorizontal();
                if (GUILayout.Button(_childrenFolderPaths[i]))
                {
                    _currentPath = _childrenFolderPaths[i];
                    OpenFolder(_currentPath);
                }
                // Picks this subfolder as the search folder, not the folder being browsed.
                if (GUILayout.Button("选定目录"))
                {
                    _uiPerfabPath = _childrenFolderPaths[i];
                }
                GUILayout.EndHorizontal();
            }

            for (int i = 0; i < _childrenPrefabFilePaths.Length; i++)
            {
                GUILayout.BeginHorizontal();

                GUILayout.Label(_childrenPrefabFilePaths[i]);
                // On a prefab row, the button picks the folder being browsed.
                if (GUILayout.Button("选定目录"))
                {
                    _uiPerfabPath = _currentPath;
                }

                GUILayout.EndHorizontal();
            }

            GUILayout.EndScrollView();
        }
    }

    private void OnGUI()
    {
        ShowFolder();

        GUILayout.Space(10);
        GUI.backgroundColor = Color.red;
        GUILayout.Label("当前选中的查找目录是:");
        GUILayout.Label(_uiPerfabPath);
        GUILayout.Space(10);
        // Results replace the analyse button once a selection has been recorded; an analysis with
        // nothing selected leaves this branch off.
        if (_selectPathList != null && _selectPathList.Count != 0)
        {
            _resultScrollPos = GUILayout.BeginScrollView(_resultScrollPos, true, true, GUILayout.Width(_widthWindow), GUILayout.Height(_heightWindow));
            GUILayout.Space(10);

            GUI.backgroundColor = Color.green;
            if (GUILayout.Button("重新分析 - UI", GUILayout.Height(50)))
            {
                Init();
                GetSelectItem();
                // Re-analysis searches the folder chosen now, as the first analysis does.
                GetAllPrefabs(_uiPerfabPath);
                CheckEveryPrefab();
                _currentPerfabPath = _uiPerfabPath;
            }
            GUILayout.Space(10);

            List<string> findedList = null;

            GUILayout.Label("当前预设资源路径为：");
            GUILayout.Label(_currentPerfabPath);

            if (_selectPathList.Count == 0)
            {
                GUILayout.Label("-------------------------------------------------------------------------");
                GUILayout.Label("当前分析的资源为：");
                GUILayout.Label("此资源尚未被任何预设引用过，可以考虑删除！");
            }

            // For each selected asset, the files that mention its GUID are listed; an asset found
            // in no file goes to _resNotBeRefs instead, which is drawn after the loop.
            for (int i = 0; i != _selectPathList.Count; i++)
            {
                // No entry exists if CheckEveryPrefab returned early because no search files were
                // found; then nothing is listed for that asset.
                if (_dicResPrefabs.TryGetValue(_selectGUIDList[i], out findedList))
                {
                    if (findedList != null && findedList.Count != 0)
                    {
                        GUILayout.Label("-------------------------------------------------------------------------");
                        GUILayout.Label("当前分析的资源为：");
                        GUILayout.Label(_selectPathList[i]);
                        GUILayout.Label("当前分析的资源引用信息为：");
                        foreach (string value in findedList)
                        {
                            GUILayout.Label(value);
                        }
                    }
                    else
                    {
                        _resNotBeRefs.Add(_selectPathList[i]);
                    }
                }
            }

            if (_resNotBeRefs.Count != 0)
            {
                GUILayout.Label("-------------------------------------------------------------------------");
                GUILayout.Label("以下为完全没被引用过的资源：");
                foreach (string value in _resNotBeRefs)
                {
                    GUILayout.Label(value);
                }
                // The loop above adds to this list again on each OnGUI call, so without this clear
                // it would grow on every repaint.
                _resNotBeRefs.Clear();
            }

            GUILayout.Label("-------------------------------------------------------------------------");

            GUILayout.EndScrollView();
        }
        else
        {
            GUILayout.Space(10);
            GUILayout.Label("当前没有资源被选中，选择你需要分析的资源然后点【分析】");
            GUILayout.Space(100);

            GUI.backgroundColor = Color.red;
            if (GUILayout.Button("分析 - UI", GUILayout.Height(50)))
            {
                Init();
                GetSelectItem();
                GetAllPrefabs(_uiPerfabPath);
                CheckEveryPrefab();
                _currentPerfabPath = _uiPerfabPath;
            }

            GUILayout.Space(10);
        }
    }

    /// <summary>
    /// Creates each collection on first use and empties it otherwise, so a repeated analysis starts
    /// from nothing.
    /// </summary>
    private void Init()
    {
        if (_selectPathList == null)
        {
            _selectPathList = new List<string>();
        }
        _selectPathList.Clear();

        if (_selectGUIDList == null)
        {
            _selectGUIDList = new List<string>();
        }
        _selectGUIDList.Clear();

        if (_prefabList == null)
        {
            _prefabList = new List<string>();
        }
        _prefabList.Clear();

        if (_dicResPrefabs == null)
        {
            _dicResPrefabs = new Dictionary<string, List<string>>();
        }
        _dicResPrefabs.Clear();

        if (_resNotBeRefs == null)
        {
            _resNotBeRefs = new List<string>();
        }
        _resNotBeRefs.Clear();
    }

    private void GetSelectItem()
    {
        // DeepAssets includes the assets inside selected folders as well as the selected assets
        // themselves.
        foreach (UnityEngine.Object obj in Selection.GetFiltered(typeof(UnityEngine.Object), SelectionMode.DeepAssets))
        {
            string path = AssetDatabase.GetAssetPath(obj);
            // DeepAssets expands selected folders into their contents; paths without a dot, which
            // are mostly folders, are skipped, and so is a path already listed (a texture's sprites
            // share its path).
            if (path.Contains(".meta") || !path.Contains(".") || _selectPathList.Contains(path))
            {
                continue;
            }

            _selectPathList.Add(path);
            _selectGUIDList.Add(AssetDatabase.AssetPathToGUID(path));
            Debug.Log("path = " + path);
            Debug.Log("GUID = " + AssetDatabase.AssetPathToGUID(path));
        }
    }

    private void GetAllPrefabs(string strPrefabsPath)
    {
        // Without a selection there is nothing to search for, so no files are gathered.
        if (_selectPathList == null || _selectPathList.Count == 0)
        {
            Debug.Log("请在Project中选择需要分析的资源！");
            return;
        }

        // The chosen folder itself comes first, read without its subfolders, which follow one by one.
        string[] prefabDirs = new[] { strPrefabsPath }.Concat(Directory.GetDirectories(strPrefabsPath)).ToArray();
        for (int i = 0; i < prefabDirs.Length; i++)
        {

            string[] strFullPaths = GetFiles(prefabDirs[i], i != 0);
            for (int j = 0; j < strFullPaths.Length; j++)
            {

                if (strFullPaths[j].EndsWith(".prefab") || strFullPaths[j].EndsWith(".mat"))
                {
                    string path = strFullPaths[j];

                    // With the folder and 3 subfolders (4 entries), at entry 2 and file index 4 of
                    // 5: 2/4 + 5/5/4 = 0.75.
                    float percent = i * 1.0f / prefabDirs.Length + (j + 1.0f) / strFullPaths.Length / prefabDirs.Length;

                    EditorUtility.DisplayProgressBar("GetAllPrefabs", path, percent);

                    if (!_prefabList.Contains(path))
                    {
                        _prefabList.Add(path);
                    }

                }
            }
        }
        Debug.Log(" m_PrefabList.Count = " + _prefabList.Count);
    }

    private void CheckEveryPrefab()
    {
        if (_selectGUIDList == null || _selectGUIDList.Count == 0)
        {
            return;
        }

        if (_selectPathList == null || _selectPathList.Count == 0)
        {
            return;
        }


        if (_prefabList == null || _prefabList.Count == 0)
        {
            return;
        }

        // Rebuilt on each run.
        _dicResPrefabs.Clear();


        int selectCount = _selectPathList.Count;
        // Each selected GUID gets its own list in the dictionary; GetSelectItem lists each path
        // once, so no list gets its hits twice.
        for (int i = 0; i != selectCount; ++i)
        {
            EditorUtility.DisplayProgressBar("搜索预设引用关系", "搜索中..." + _selectPathList[i], (float)i / selectCount);

            string path = _selectPathList[i];
            string guid = _selectGUIDList[i];

            List<string> findedList = null;
            if (!_dicResPrefabs.TryGetValue(guid, out findedList))
            {
                findedList = new List<string>();
                findedList.Clear();
                _dicResPrefabs.Add(guid, findedList);
            }

            if (findedList != null)
                CheckByGUID(guid, ref findedList);
        }

        EditorUtility.ClearProgressBar();
    }

    /// <summary>
    /// Reads each search file whole, decodes it with the system default encoding, and counts how
    /// often the GUID text appears in it. A file with at least one hit adds one line with its path
    /// and the count. For example, a material that names the GUID twice adds a line with count 2.
    /// </summary>
    private void CheckByGUID(string strGUID, ref List<string> list)
    {
        if (strGUID == null || list == null)
        {
            return;
        }

        if (_prefabList == null || _prefabList.Count == 0)
        {
            return;
        }

        int prefabCount = _prefabList.Count;
        string curPath = null;
        try
        {
            for (int i = 0; i != prefabCount; ++i)
            {
                curPath = _prefabList[i];

                byte[] infobyte;
                using (FileStream fs = new FileStream(curPath, FileMode.Open, FileAccess.Read))
                {
                    infobyte = new byte[fs.Length];
                    // The buffer is sized from the stream length and filled in one call.
                    fs.Read(infobyte, 0, (int)fs.Length);
                }
                string text = Encoding.Default.GetString(infobyte);

                int index = 0;
                int count = 0;
                while (-1 != index)
                {
                    // The search resumes one character after each hit, so every occurrence is
                    // counted.
                    index = text.IndexOf(strGUID, index);
                    if (-1 != index)
                    {
                        count++;
                        index++;
                    }
                }

                if (count != 0)
                {
                    text = _prefabList[i] + " 在此资源中被引用 " + count + " 次";

                    list.Add(text);
                }


            }
        }
        catch (Exception e)
        {
            // An exception, such as a file that cannot be opened, ends the scan of the remaining
            // files for this GUID; lines already added stay in the list.
            Debug.Log("---->>> CheckByGUID Error" + e.Message);
        }
    }

    /// <summary>
    /// Returns every file below path except .meta files, with backslashes turned into forward
    /// slashes; the recursive flag chooses between all descendants and the top folder only.
    /// </summary>
    private string[] GetFiles(string path, bool recursive = true)
    {
        List<string> files = new List<string>();
        string[] all = Directory.GetFiles(path, "*", recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly);
        for (int i = 0; i < all.Length; i++)
        {
            if (Path.GetExtension(all[i]) != ".meta")
                files.Add(all[i].Replace('\\', '/'));
        }
        return files.ToArray();
    }
}
