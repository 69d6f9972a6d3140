/*
 * Lists, for each effect prefab, the meshes its renderers use that lie outside the raw effect
 * folder and outside the built-in resources. Each prefab with findings gets one CSV row.
 * CheckParticle collects meshes and the names of their owning objects into two parallel lists
 * filled through FromRenderer, whose return value keeps them aligned, and then filters the meshes
 * by asset path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEditor;
using UnityEngine;

// 特效引用的mesh检查
namespace ArtCheckerEditor
{
    public class ParticleMeshChecker
    {
        /// <summary>
        /// Asset path reported for meshes built into the editor; these are left out of the report.
        /// </summary>
        public const string CN_BUILDIN_MESH_PATH = "Library/unity default resources";

        [MenuItem("Selrifen/ArtChecker/特效/检查特效引用的Mesh")]
        public static void Do()
        {
            ProcessEx(Defines.ResourceVFXPath);
        }

        private static void ProcessEx(string dir)
        {
            string[] fs = Directory.GetFiles(dir, "*.prefab", SearchOption.AllDirectories);
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("{0},{1},{2}\r\n", "序号", "特效", "关联Mesh路径(以|分割)");
            int total = fs.Length;
            // The second row is a summary: index 0, the scanned folder and the prefab count.
            sb.AppendFormat("{0},{1},{2}\r\n", 0, dir, total);
            for (int i = 0; i < total; i++)
            {
                string f = fs[i].Replace("\\", "/");
                EditorUtility.DisplayProgressBar("处理特效", "正在处理" + f, (float)i / (float)total);
                string paths = CheckParticle(f);
                // Rows are numbered i + 1 by position in the file list, so prefabs without
                // findings leave gaps.
                if (!string.IsNullOrEmpty(paths))
                    sb.AppendFormat("{0},{1},{2}\r\n", i + 1, f, paths);
            }
            EditorUtility.ClearProgressBar(); //消除进度条

            File.WriteAllText(Defines.EditorOutputDir + "ParticleMeshChecker.csv", sb.ToString(), Encoding.UTF8);
            Debug.LogFormat("结果文件被存储到：{0}", Defines.EditorOutputDir + "ParticleMeshChecker.csv");
        }

        private static string CheckParticle(string f)
        {
            string paths = string.Empty;
            try
            {
                GameObject go = AssetDatabase.LoadAssetAtPath<GameObject>(f);
                // A file that does not load as a GameObject throws here; the catch logs it and the
                // prefab contributes nothing.
                Renderer[] rs = go.GetComponentsInChildren<Renderer>(true);
                List<Mesh> meshs = new List<Mesh>();
                List<string> gonames = new List<string>();
                foreach (Renderer r in rs)
                {
                    string goname = r.gameObject.name;
                    // Each mesh that FromRenderer adds gets one copy of the object name, so
                    // gonames[i] names the owner of meshs[i]. A particle renderer with two meshes
                    // adds the name twice.
                    int cnt = FromRenderer(r, meshs);
                    if (cnt > 0)
                    {
                        for (int j = 0; j < cnt; j++)
                        {
                            gonames.Add(goname);
                        }
                    }
                }

                for (int i = 0; i < meshs.Count; i++)
                {
                    Mesh mesh = meshs[i];
                    string meshpath = AssetDatabase.GetAssetPath(mesh);
                    // Meshes without an asset path are skipped.
                    if (!string.IsNullOrEmpty(meshpath))
                    {
                        meshpath = meshpath.Replace("\\", "/");
                        if (meshpath.IndexOf(Defines.RawVFXPath) < 0 && meshpath.IndexOf(CN_BUILDIN_MESH_PATH) < 0)
                        {
                            // Entries take the form "object:::path|", concatenated with a trailing
                            // bar.
                            paths += (gonames[i] + ":::" + meshpath + "|");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogError("处理特效异常:" + f);
                Debug.LogException(e);
            }

            return paths;
        }

        /// <summary>
        /// Returns how many meshes it appended: one for a skinned renderer or a mesh renderer with
        /// a MeshFilter, or the particle renderer's mesh count. It returns zero for other renderer
        /// types or a mesh renderer without a MeshFilter. A mesh is appended even when null, which
        /// keeps the count aligned.
        /// </summary>
        private static int FromRenderer(Renderer rd, List<Mesh> msList)
        {
            if (rd is SkinnedMeshRenderer)
            {
                SkinnedMeshRenderer smr = rd as SkinnedMeshRenderer;
                msList.Add(smr.sharedMesh);
                return 1;
            }
            else if (rd is MeshRenderer)
            {
                MeshFilter mf = rd.gameObject.GetComponent<MeshFilter>();
                if (mf != null)
                {
                    msList.Add(mf.sharedMesh);
                    return 1;
                }
            }
            else if (rd is ParticleSystemRenderer)
            {
                ParticleSystemRenderer psr = rd as ParticleSystemRenderer;
                Mesh[] mss = new Mesh[psr.meshCount];
                psr.GetMeshes(mss);
                msList.AddRange(mss);
                return mss.Length;
            }
            return 0;
        }
    }
}
