/*
 * Batch-edits renderer settings in prefab assets and exported scenes. On every skinned and mesh
 * renderer it turns off shadow casting, shadow receiving, reflection probes and motion vectors.
 * ProcessRenders collects both path lists first, then handles each prefab with ProcessSkinRender
 * and each scene with ProcessSceneRender while showing a progress bar. Prefabs are edited as
 * loaded assets and saved with SaveAssets, while scenes are opened, edited and saved with
 * SaveScene. Other renderer types are left unchanged.
 */
using UnityEngine;
using UnityEditor;
using System.Collections.Generic;
using ArtCheckerEditor;
using EditorSharedLibary;
using System;

namespace PackageEditor.Package.MeshRender
{
    class SkinMeshManager
    {
        private const string CN_PREFAB_PATH = "Assets/GameAssets/Resources/Prefab";
        private const string CN_PREFAB_EXT = "*.prefab";

        private const string CN_SCENE_PATH = "Assets/GameAssets/ExportResources/Scene";
        private const string CN_SCENE_EXT = "*.unity";

        /// <summary>
        /// Searches all subfolders for .prefab files, skipping the names in
        /// Defines.CommonExceptionEx, and logs the count.
        /// </summary>
        public static List<string> GetPrefabList()
        {
            List<string> listPath = new List<string>();
            listPath.AddRange(FileFinder.GetFiles(CN_PREFAB_PATH, CN_PREFAB_EXT, System.IO.SearchOption.AllDirectories, Defines.CommonExceptionEx));
            Debug.Log("PathCount:" + listPath.Count.ToString());
            return listPath;
        }

        /// <summary>
        /// Same search for .unity files under the exported scene folder.
        /// </summary>
        public static List<string> GetSceneList()
        {
            List<string> listPath = new List<string>();
            listPath.AddRange(FileFinder.GetFiles(CN_SCENE_PATH, CN_SCENE_EXT, System.IO.SearchOption.AllDirectories, Defines.CommonExceptionEx));
            Debug.Log("PathCount:" + listPath.Count.ToString());
            return listPath;
        }


        /// <summary>
        /// Both lists are built before any file is changed, and all prefabs are processed before
        /// any scene.
        /// </summary>
        public static void ProcessRenders()
        {
            Debug.Log("Begin Process Render!");
            List<string> _list = GetPrefabList();
            List<string> _listScene = GetSceneList();
            
            for (int i = 0; i < _list.Count; i++)
            {
                // The fraction is shown before each item is processed, so with 4 prefabs it reads
                // 0, 0.25, 0.5 and 0.75 and never reaches 1.
                EditorUtility.DisplayProgressBar("ProcessPrefabRender", _list[i], (float)i / (float)_list.Count);
                ProcessSkinRender(_list[i]);
            }

            for (int i = 0; i < _listScene.Count; i++)
            {
                EditorUtility.DisplayProgressBar("ProcessSceneRender", _listScene[i], (float)i / (float)_listScene.Count);
                ProcessSceneRender(_listScene[i]);
            }

            EditorUtility.ClearProgressBar();
        }

        public static void ProcessSkinRender(string path)
        {
            Debug.Log("Process:" + path);
            // A path that does not load as a GameObject gives null here and is skipped, so the
            // batch goes on.
            GameObject go = AssetDatabase.LoadAssetAtPath(path, typeof(System.Object)) as GameObject;
            if (go == null) return;
            // Includes inactive children and the root object itself.
            Renderer[] renderers = go.GetComponentsInChildren<Renderer>(true);

            for (int i = 0; i < renderers.Length; i++)
            {
                // A renderer matches at most one branch; particle, trail and other renderers are
                // skipped.
                if (renderers[i] is SkinnedMeshRenderer)
                {
                    SkinnedMeshRenderer skinRenderer = renderers[i] as SkinnedMeshRenderer;
                    skinRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                    skinRenderer.receiveShadows = false;
                    skinRenderer.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;
                    skinRenderer.motionVectorGenerationMode = MotionVectorGenerationMode.ForceNoMotion;
                    skinRenderer.skinnedMotionVectors = false;
                    // Only the prefab pass sets this; the scene pass leaves updateWhenOffscreen as
                    // it is.
                    skinRenderer.updateWhenOffscreen = true;
                }
                else if (renderers[i] is MeshRenderer)
                {
                    MeshRenderer meshRenderer =  renderers[i] as MeshRenderer;
                    meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                    meshRenderer.receiveShadows = false;
                    meshRenderer.motionVectorGenerationMode = MotionVectorGenerationMode.ForceNoMotion;
                    meshRenderer.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;
                }
            }

            // Edits go straight to the loaded prefab asset; SetDirty makes SaveAssets write them
            // to disk.
            EditorUtility.SetDirty(go);
            // SaveAssets runs once per prefab rather than once after the whole batch.
            AssetDatabase.SaveAssets();
        }

        public static void ProcessSceneRender(string path)
        {
            Debug.Log("ProcessScene:" + path);
            // OpenScene with no mode replaces the open scenes, so unsaved edits are offered for
            // saving first; Cancel leaves this scene unprocessed.
            if (!UnityEditor.SceneManagement.EditorSceneManager.SaveCurrentModifiedScenesIfUserWantsTo()) return;
            UnityEngine.SceneManagement.Scene scene = UnityEditor.SceneManagement.EditorSceneManager.OpenScene(path);

            // Only the root objects are listed; renderers below them are reached through
            // GetComponentsInChildren.
            var sceneObjs = scene.GetRootGameObjects();

            for (int j = 0; j < sceneObjs.Length; j++)
            {
                // Inactive children are processed too, as includeInactive is true.
                var renderers = sceneObjs[j].GetComponentsInChildren<Renderer>(true);

                for (int i = 0; i < renderers.Length; i++)
                {
                    // Same settings as the prefab pass, except that updateWhenOffscreen is not
                    // touched.
                    if (renderers[i] is SkinnedMeshRenderer)
                    {
                        SkinnedMeshRenderer skinRenderer = renderers[i] as SkinnedMeshRenderer;
                        skinRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                        skinRenderer.receiveShadows = false;
                        skinRenderer.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;
                        skinRenderer.motionVectorGenerationMode = MotionVectorGenerationMode.ForceNoMotion;
                        skinRenderer.skinnedMotionVectors = false;
                    }
                    else if (renderers[i] is MeshRenderer)
                    {
                        MeshRenderer meshRenderer = renderers[i] as MeshRenderer;
                        meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                        meshRenderer.receiveShadows = false;
                        meshRenderer.motionVectorGenerationMode = MotionVectorGenerationMode.ForceNoMotion;
                        meshRenderer.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;
                    }
                }
            }

            // The scene is saved even when no renderer was found or changed.
            UnityEditor.SceneManagement.EditorSceneManager.SaveScene(scene);
        }
    }

}
