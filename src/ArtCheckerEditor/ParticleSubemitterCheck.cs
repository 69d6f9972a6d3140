/*
 * Flags effect prefabs in which one particle system serves as a sub-emitter in more than one slot.
 * Each prefab is loaded and every particle system in it, inactive ones included, is examined. The
 * first system to reference each sub-emitter is remembered, so a later reference can be reported
 * together with both parents' names.
 */
using System.Collections.Generic;
using System.IO;
using UnityEditor;
using UnityEngine;

namespace ArtCheckerEditor
{
    public class ParticleSubemitterCheck
    {
        [MenuItem("Selrifen/ArtChecker/特效/检查子特效引用")]
        public static void CheckAllVFX()
        {
            string[] fs = Directory.GetFiles(Defines.ResourceVFXPath, "*.prefab", SearchOption.AllDirectories);
            // These are floats so that cur / total divides without truncation. Because cur is
            // incremented before display, the last file shows a full bar.
            float total = fs.Length;
            float cur = 0;
            try
            {
                foreach (string f in fs)
                {
                    cur++;
                    EditorUtility.DisplayProgressBar("特效检查", "处理特效: " + f, cur / total);
                    CheckVFX(f);
                }
            }
            finally
            {
                EditorUtility.ClearProgressBar();
            }
        }

        private static void CheckVFX(string path)
        {
            GameObject go = AssetDatabase.LoadAssetAtPath<GameObject>(path);
            if (go == null)
                return;

            ParticleSystem[] pss = go.GetComponentsInChildren<ParticleSystem>(true);
            Dictionary<ParticleSystem, ParticleSystem> refPss = new Dictionary<ParticleSystem, ParticleSystem>();
            for (int i = 0; i < pss.Length; i++)
            {
                ParticleSystem ps = pss[i];
                // Only systems whose sub-emitter module is enabled are considered.
                if(ps.subEmitters.enabled)
                {
                    if(ps.subEmitters.subEmittersCount > 0)
                    {
                        for(int j = 0; j < ps.subEmitters.subEmittersCount; j++)
                        {
                            ParticleSystem sub = ps.subEmitters.GetSubEmitterSystem(j);
                            if(sub != null)
                            {
                                // The map is rebuilt for each prefab, so sharing across prefabs is
                                // not reported. A system listed twice under the same parent also
                                // triggers the error, naming that parent twice.
                                if(!refPss.ContainsKey(sub))
                                {
                                    refPss[sub] = ps;
                                }
                                else
                                {
                                    Debug.LogError("特效文件:" + path + "中,子特效:" + sub.name + "同时被特效:" + ps.name + "和" + refPss[sub].name + "引用.");
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
