/*
 * Removes chosen MonoBehaviours from a scene or prefab asset and reports missing scripts in them,
 * saving only when something was found. The scene methods offer to save current edits, open the
 * scene, pass each GameObject found with only its own components while showing progress, then save
 * the open scenes. The prefab methods load the asset and pass its root with all children, then
 * mark it dirty, save and force a refresh. ClearOneGameObject and HasMissScript do the per-object
 * work and return whether anything was removed or missing.
 */
using UnityEngine;
using UnityEditor;
using UnityEditor.SceneManagement;

namespace ArtCheckerEditor
{
    public class ScriptCleaner
    {
        #region 清理
        /// <summary>
        /// 清理场景中的指定脚本
        /// </summary>
        /// <param name="file">场景文件路径</param>
        /// <param name="specificScripts">指定的脚本列表</param>
        public static void ClearOneScene(string file, string[] specificScripts, bool isExclude)
        {
            // Unsaved edits in the open scene are offered for saving before it is replaced.
            if (!EditorSceneManager.SaveCurrentModifiedScenesIfUserWantsTo()) return;
            //打开场景
            EditorSceneManager.OpenScene(file);
            //扫描场景中所有物体
            var allTrans = GameObject.FindObjectsOfType(typeof(GameObject));
            // count drives the progress fraction: the 3rd of 12 objects shows 0.25.
            var count = 0;

            bool isContainsScript = false;

            foreach (GameObject trans in allTrans)
            {
                count++;
                EditorUtility.DisplayProgressBar("清理场景中的脚本" + allTrans.Length.ToString(), "正在处理:" + trans.name, (float)count / (float)allTrans.Length);
                isContainsScript |= ClearOneGameObject(trans, true, specificScripts, isExclude);
            }
            // The scene is written back only when at least one component was destroyed.
            if (isContainsScript == true)
            {
                EditorSceneManager.SaveOpenScenes();
                AssetDatabase.SaveAssets();
            }

            EditorUtility.ClearProgressBar();
        }
        /// <summary>
        /// 清理预制体中的指定脚本
        /// </summary>
        /// <param name="file">预制体路径</param>
        /// <param name="specificScripts">执行的脚本列表（和GameObject.name 比对）</param>
        public static void ClearOnePrefab(string file, string[] specificScripts, bool isExclude)
        {
            //扫描预制体
            GameObject go = AssetDatabase.LoadAssetAtPath(file, typeof(GameObject)) as GameObject;
            // file must name a prefab asset, since the loaded object is used without a null check.
            if (ClearOneGameObject(go, false, specificScripts, isExclude))
            {
                // SetDirty marks the prefab as changed so SaveAssets writes the removals to disk.
                EditorUtility.SetDirty(go);
                AssetDatabase.SaveAssets();
                AssetDatabase.Refresh(ImportAssetOptions.ForceUpdate);
            }
        }
        #endregion 清理

        #region 检查Miss
        /// <summary>
        /// 检查场景中Miss脚本
        /// </summary>
        /// <param name="file">场景文件路径</param>
        public static void HasMissInOneScene(string file)
        {
            // Unsaved edits in the open scene are offered for saving before it is replaced.
            if (!EditorSceneManager.SaveCurrentModifiedScenesIfUserWantsTo()) return;
            //打开场景
            EditorSceneManager.OpenScene(file);
            //扫描场景中所有物体
            var allTrans = GameObject.FindObjectsOfType(typeof(GameObject));
            var count = 0;

            bool isContainsMiss = false;
            foreach (GameObject trans in allTrans)
            {
                count++;
                EditorUtility.DisplayProgressBar("检查场景中的Miss脚本" + allTrans.Length.ToString(), "正在处理:" + trans.name, (float)count / (float)allTrans.Length);

                // The |= keeps the result true once any object had a missing script, so the scene
                // is saved.
                isContainsMiss |= HasMissScript(trans, true);
            }
            if (isContainsMiss == true)
            {
                EditorSceneManager.SaveOpenScenes();
                AssetDatabase.SaveAssets();
            }

            EditorUtility.ClearProgressBar();
        }
        /// <summary>
        /// 检查预制体所有组件是否都有Miss脚本
        /// </summary>
        /// <param name="file">预制体路径</param>
        public static void HasMissInOnePrefab(string file)
        {
            GameObject go = AssetDatabase.LoadAssetAtPath(file, typeof(GameObject)) as GameObject;
            // The prefab is marked and saved when a missing script is found, though nothing is
            // removed from it.
            if (HasMissScript(go, false))
            {
                EditorUtility.SetDirty(go);
                AssetDatabase.SaveAssets();
                AssetDatabase.Refresh(ImportAssetOptions.ForceUpdate);
            }
        }
        #endregion 检查Miss

        //清理指定的GameObject
        public static bool ClearOneGameObject(GameObject go, bool isTop, string[] specificScripts, bool isExclude)
        {
            bool isContainsScript = false;
            // With isTop, only go's own components are taken; otherwise every MonoBehaviour on go
            // and its children, inactive ones included.
            MonoBehaviour[] monos = isTop ? (go.GetComponents<MonoBehaviour>()) : (go.GetComponentsInChildren<MonoBehaviour>(true));
            bool isSpecific = false;

            for (int i = 0; i < monos.Length; i++)
            {
                isSpecific = false;
                // A missing script is a null entry with no name to match: it is left as it is.
                if (monos[i] == null) continue;
                // Component.name is the name of the GameObject holding the component, so matching
                // is by object name: with {"Player"} and isExclude false, every MonoBehaviour on
                // an object named "Player" is destroyed; with isExclude true, every one on objects
                // not named "Player" is.
                if (isExclude) //传入的是黑数组,与传入的数组不匹配
                {
                    isSpecific = System.Array.IndexOf(specificScripts, monos[i].name) < 0;
                }
                else
                {
                    isSpecific = System.Array.IndexOf(specificScripts, monos[i].name) >= 0;
                }

                if (isSpecific)
                {
                    Debug.LogError("从游戏对象" + go.name + "(包含子对象: " + (!isTop).ToString() + ")清理脚本:" + monos[i].name);
                    // The true argument permits destroying components that belong to assets, which
                    // the prefab path needs.
                    GameObject.DestroyImmediate(monos[i], true);
                    isContainsScript = true;
                }
            }
            return isContainsScript;
        }
        //检查指定的GameObject
        public static bool HasMissScript(GameObject go, bool isTop)
        {
            // Null entries are counted, and a single log line reports the total for go and, when
            // isTop is false, its children.
            MonoBehaviour[] monos = isTop ? (go.GetComponents<MonoBehaviour>()) : (go.GetComponentsInChildren<MonoBehaviour>(true));
            int missNum = 0;
            for (int i = 0; i < monos.Length; i++)
            {
                if (monos[i] == null)
                {
                    missNum++;
                }
            }
            if (missNum > 0)
            {
                Debug.LogError("游戏对象" + go.name + "(包含子对象: " + (!isTop).ToString() + ")上有Miss脚本数量:" + missNum.ToString());
                return true;
            }
            return false;
        }
    }
}
