/*
 * Turns objects animated by an Animator into objects played by a legacy Animation component. When
 * an Animator's controller yields exactly one clip, ConvertClip writes a legacy copy of that clip
 * by editing the .anim file's text. The copy is then added to an Animation component and the
 * Animator is destroyed. ConvertOneScene applies this to every GameObject of a scene and
 * ConvertOnePrefab to a prefab asset; each saves only when some Animator was found.
 * CheckLegacyClip separately edits the wrap mode of legacy clips that loop.
 */
using System.IO;
using UnityEngine;
using UnityEditor;
using UnityEditor.SceneManagement;

namespace ArtCheckerEditor
{
    public class ToLegacyAnimation
    {
        public static void ConvertOneScene(string file)
        {
            // Unsaved edits in the open scene are offered for saving before it is replaced.
            if (!EditorSceneManager.SaveCurrentModifiedScenesIfUserWantsTo()) return;
            EditorSceneManager.OpenScene(file);
            // FindObjectsOfType does not return inactive objects, so their Animators are left as
            // they are.
            var transs = (GameObject[])UnityEngine.Object.FindObjectsOfType(typeof(GameObject));

            bool isSet = false;

            int count = 0;
            foreach (var go in transs)
            {
                ++count;
                UnityEditor.EditorUtility.DisplayProgressBar("转换场景中动作片段" + transs.Length.ToString(), "正在处理:" + go.name, (float)count / (float)transs.Length);

                // isTop true reads only each object's own Animators, since every object in the
                // scene is visited anyway; the |= keeps isSet true once any object had one.
                isSet |= DoReplaceGO(go, true);
            }

            UnityEditor.EditorUtility.ClearProgressBar();

            if (isSet)
            {
                EditorSceneManager.SaveOpenScenes();
                AssetDatabase.SaveAssets();
            }
        }

        public static void ConvertOnePrefab(string file)
        {
            // A prefab is handled from its root with isTop false, so Animators on all descendants,
            // inactive ones included, are converted.
            var go = AssetDatabase.LoadAssetAtPath(file, typeof(GameObject)) as GameObject;

            if (DoReplaceGO(go, false))
            {
                EditorUtility.SetDirty(go);

                AssetDatabase.SaveAssets();
                AssetDatabase.Refresh(ImportAssetOptions.ForceUpdate);
            }
        }

        /// <summary>
        /// Returns false for null or when no Animator is found, otherwise true, even when some
        /// clips could not be converted.
        /// </summary>
        public static bool DoReplaceGO(GameObject go, bool isTop)
        {
            if (go == null)
            {
                return false;
            }

            Animator[] animators = isTop ? go.GetComponents<Animator>() : go.GetComponentsInChildren<Animator>(true);

            if (animators.Length == 0)
                return false;


            for (int i = animators.Length - 1; i >= 0; i--)
            {
                Animator curAnimator = animators[i];

                // The override controller is used only to list the clips of the Animator's
                // controller.
                AnimatorOverrideController overCon = new AnimatorOverrideController();
                overCon.runtimeAnimatorController = curAnimator.runtimeAnimatorController;

                // Only a single-clip controller is converted; any other count is logged, but the
                // Animator is still destroyed below.
                if (overCon.clips.Length == 1)
                {
                    Debug.LogError(AssetDatabase.GetAssetPath(overCon.clips[0].originalClip));
                    var newClipName = ConvertClip(AssetDatabase.GetAssetPath(overCon.clips[0].originalClip));

                    Debug.LogError("New:" + newClipName);

                    // An empty name is logged, but the method goes on: the Animation component is
                    // still added, and it gets no clip if nothing loads at that path.
                    if (string.IsNullOrEmpty(newClipName))
                    {
                        Debug.LogError("Error Clip Count:" + overCon.clips.Length.ToString());
                    }


                    Animation tmpAnimation = curAnimator.gameObject.GetComponent<Animation>();

                    if (tmpAnimation == null)
                    {
                        tmpAnimation = curAnimator.gameObject.AddComponent<Animation>();
                    }

                    var clip = AssetDatabase.LoadAssetAtPath(newClipName, typeof(AnimationClip)) as AnimationClip;

                    if (clip != null)
                    {
                        tmpAnimation.AddClip(clip, clip.name);
                        tmpAnimation.clip = clip;
                    }
                }
                else
                {
                    Debug.LogError("Error Clip Count:" + overCon.clips.Length.ToString());
                }

                // allowDestroyingAssets is true because on the prefab path the Animator belongs to
                // an asset.
                UnityEngine.Object.DestroyImmediate(curAnimator, true);
            }

            return true;
        }

        /// <summary>
        /// For a clip that is legacy and loops, edits the wrap mode value in the file text; Replace
        /// changes every occurrence. The file is rewritten and reimported only when it changed.
        /// </summary>
        public static void CheckLegacyClip(string file)
        {
            var animClip = AssetDatabase.LoadAssetAtPath(file, typeof(AnimationClip)) as AnimationClip;

            if (animClip != null)
            {
                var bChange = false;
                var content = File.ReadAllText(file);

                if (content.IndexOf("m_Legacy: 1") >= 0)
                {
                    if (content.IndexOf("m_LoopTime: 1") >= 0)
                    {
                        content = content.Replace("m_WrapMode: 0", "m_WrapMode: 2");
                        bChange = true;
                    }
                }

                if (bChange)
                {
                    Debug.LogError("修改的文件:" + file);
                    File.WriteAllText(file, content);
                    AssetDatabase.ImportAsset(file, ImportAssetOptions.ForceSynchronousImport);
                }
            }
        }

        /// <summary>
        /// Returns the path of the legacy clip to use: a new file when the clip is not legacy yet,
        /// the same path when it already is, and an empty string when the path does not load as an
        /// AnimationClip.
        /// </summary>
        public static string ConvertClip(string file)
        {
            var animClip = AssetDatabase.LoadAssetAtPath(file, typeof(AnimationClip)) as AnimationClip;

            if (animClip != null)
            {
                Debug.LogError("New:" + file);
                var content = File.ReadAllText(file);
                var name = Path.GetFileNameWithoutExtension(file);
                var bChange = false;

                if (content.IndexOf("m_Legacy: 0") >= 0)
                {
                    content = content.Replace("m_Legacy: 0", "m_Legacy: 1");

                    if (content.IndexOf("m_Name: " + name) >= 0)
                    {
                        // Example: for Run.anim, "m_Name: Run" becomes "m_Name: Run_legacy",
                        // matching the file Run_legacy.anim written below.
                        content = content.Replace("m_Name: " + name, "m_Name: " + name + "_legacy");
                    }

                    if (content.IndexOf("m_LoopTime: 1") >= 0)
                    {
                        content = content.Replace("m_WrapMode: 0", "m_WrapMode: 2");
                    }

                    if (content.IndexOf("m_AnimationType: 2") >= 0)
                    {
                        content = content.Replace("m_AnimationType: 2", "m_AnimationType: 1");
                    }

                    if (content.IndexOf("classID: 23") >= 0)
                    {
                        content = content.Replace("classID: 23", "classID: 21");
                    }
                    if (content.IndexOf("attribute: material.") >= 0)
                    {
                        content = content.Replace("attribute: material.", "attribute: ");
                    }
                    // Set once "m_Legacy: 0" is found, whether or not any of the other
                    // substitutions matched.
                    bChange = true;
                }

                if (bChange)
                {
                    file = file.Replace(".anim", "_legacy.anim");
                    if (File.Exists(file))
                    {
                        // An earlier copy is deleted so the new text fully replaces it.
                        File.Delete(file);
                    }
                    File.WriteAllText(file, content);
                    // A synchronous import makes the new clip loadable by LoadAssetAtPath right
                    // after this returns.
                    AssetDatabase.ImportAsset(file, ImportAssetOptions.ForceSynchronousImport);
                    return file;
                }
                else
                {
                    return file;//文件内容没修改不需要重新导出
                }
            }

            return string.Empty;
        }

    }
}
