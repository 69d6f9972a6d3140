/*
 * Editor menu commands that swap material shaders between two parallel name lists and export
 * material-to-shader tables as CSV. ToBakeEx and ToRuntimeEx map index i of one list to index i of
 * the other. The scene and selection commands feed them materials and then save assets. The prefab
 * export gathers materials from effect and model prefabs into a map from material to prefab names,
 * through CollectMaterials and AddPrefabMaterial. A temporary material held in the static
 * _NullMaterial represents empty slots; it must be set before collection and is destroyed
 * afterwards.
 */
using UnityEngine;
using UnityEditor;
using System;
using System.Text;
using System.IO;
using System.Collections.Generic;

namespace ArtCheckerEditor {
	public static class MaterialShader {
		/// <summary>
		/// Paired by position with CN_RUNTIME_SHADERS: entry i here is the bake counterpart of
		/// entry i there, so both arrays must keep the same length and order.
		/// </summary>
		static string[] CN_BAKE_SHADERS = new string[] {
			"Legacy Shaders/Diffuse",
			"Legacy Shaders/Transparent/Diffuse",
			"Legacy Shaders/Transparent/Cutout/Diffuse"
		};

		static string[] CN_RUNTIME_SHADERS = new string[] {
			"Ares/Scene/Diffuse_Normal",
			"Ares/Scene/Diffuse_AlphaBlend",
			"Ares/Scene/Diffuse_AlphaTest"
		};

		/// <summary>
		/// Set only during ExportAllPrefabMaterialShaderTable; CollectMaterials uses it as the
		/// dictionary key for missing materials.
		/// </summary>
		static Material _NullMaterial;

		[MenuItem("Selrifen/ArtChecker/Shader/场景材质转烘焙Shader")]
		public static void SceneToBake() {
			int cnt = 0;
			UnityEngine.SceneManagement.Scene sc = UnityEngine.SceneManagement.SceneManager.GetActiveScene();
			GameObject[] gs = sc.GetRootGameObjects();
			for(int i = 0; i < gs.Length; i++){
				// Only root objects named exactly "SceneRoot" are searched, together with their
				// children; all other roots are ignored.
				if(gs[i].name == "SceneRoot"){
					Renderer[] rs = gs[i].GetComponentsInChildren<Renderer>();
					foreach(Renderer r in rs){
						if(r is MeshRenderer || r is SkinnedMeshRenderer){
							// Only the first shared material is converted, and since it is the
							// asset itself, every user sees the change. A material shared by
							// several renderers is counted once, because after conversion its
							// shader no longer matches.
							Material mat = r.sharedMaterial;
							if(ToBakeEx(mat))
								cnt++;
						}
					}
				}
			}
			// Writes the modified material assets to disk.
			AssetDatabase.SaveAssets();
			Debug.Log("转换Shader的材质数量为: " + cnt);
		}

		[MenuItem("Selrifen/ArtChecker/Shader/场景材质转运行时Shader")]
		public static void SceneToRuntime() {
			int cnt = 0;
			UnityEngine.SceneManagement.Scene sc = UnityEngine.SceneManagement.SceneManager.GetActiveScene();
			GameObject[] gs = sc.GetRootGameObjects();
			for(int i = 0; i < gs.Length; i++){
				if(gs[i].name == "SceneRoot"){
					Renderer[] rs = gs[i].GetComponentsInChildren<Renderer>();
					foreach(Renderer r in rs){
						if(r is MeshRenderer || r is SkinnedMeshRenderer){
							Material mat = r.sharedMaterial;
							if(ToRuntimeEx(mat))
								cnt++;
						}
					}
				}
			}
			AssetDatabase.SaveAssets();
			Debug.Log("转换Shader的材质数量为: " + cnt);
		}

		[MenuItem("Selrifen/ArtChecker/Shader/选中材质转烘焙Shader")]
		public static void SelectedToBake() {
			int cnt = 0, total = 0;
			int insID = Selection.activeInstanceID;
			string path = AssetDatabase.GetAssetPath(insID);

			// A selected .mat is converted alone. A selected folder contributes only the .mat
			// files directly inside it, not those in subfolders. The log shows converted over
			// examined, e.g. "2/5".
			if(path.EndsWith(".mat")){
				total++;
				if(ToBakeEx(AssetDatabase.LoadAssetAtPath<Material>(path)))
					cnt++;
			} else {
				if(Directory.Exists(path)){
					string[] fs = Directory.GetFiles(path, "*.mat");
					foreach(string fn in fs){
						total++;
						if(ToBakeEx(AssetDatabase.LoadAssetAtPath<Material>(fn)))
							cnt++;
					}
				}
			}

			AssetDatabase.SaveAssets();
			Debug.Log("转换Shader的材质数量为: " + cnt + "/" + total);
		}

		[MenuItem("Selrifen/ArtChecker/Shader/选中材质转运行时Shader")]
		public static void SelectedToRuntime() {
			int cnt = 0, total = 0;
			int insID = Selection.activeInstanceID;
			string path = AssetDatabase.GetAssetPath(insID);
			// Same selection rules as SelectedToBake, applying the reverse mapping.
			if(path.EndsWith(".mat")){
				total++;
				if(ToRuntimeEx(AssetDatabase.LoadAssetAtPath<Material>(path)))
					cnt++;
			} else {
				if(Directory.Exists(path)){
					string[] fs = Directory.GetFiles(path, "*.mat");
					foreach(string fn in fs){
						total++;
						if(ToRuntimeEx(AssetDatabase.LoadAssetAtPath<Material>(fn)))
							cnt++;
					}
				}
			}
			AssetDatabase.SaveAssets();
			Debug.Log("转换Shader的材质数量为: " + cnt + "/" + total);
		}

		[MenuItem("Selrifen/ArtChecker/Shader/导出材质Shader表")]
		public static void ExportAllMaterialShaderTable() {
			// Header columns are material name, material path, shader name and shader path.
			string[] fs = Directory.GetFiles(Defines.RawResourcePath, "*.mat", SearchOption.AllDirectories);

			// 创建csv内容
			StringBuilder sb = new StringBuilder();
			sb.Append("材质名");
			sb.Append(",");
			sb.Append("材质路径");
			sb.Append(",");
			sb.Append("Shader名");
			sb.Append(",");
			sb.Append("Shader路径");
			sb.AppendLine();

			int i = 0, len = fs.Length;
			foreach(string fn in fs){
				// Forward slashes are used to load the asset, while the path column is written
				// back with backslashes.
				string fp = fn.Replace("\\","/");
				Material mat = AssetDatabase.LoadAssetAtPath<Material>(fp);
				// Materials that fail to load or lack a shader are skipped but still advance the
				// progress count.
				if(mat != null && mat.shader != null){
					sb.Append(mat.name);
					sb.Append(",");
					sb.Append(fn.Replace("/","\\"));
					sb.Append(",");
					sb.Append(mat.shader.name);
					sb.Append(",");
					sb.Append(AssetDatabase.GetAssetPath(mat.shader));
					sb.AppendLine();
				}
				i++;
				EditorUtility.DisplayProgressBar("处理材质", "正在处理" + fn, (float)i / (float)len);
			}

			EditorUtility.ClearProgressBar(); //消除进度条

			// The file is overwritten on each run. EditorOutputDir is concatenated directly, so it
			// has to end with a separator.
			File.WriteAllText(Defines.EditorOutputDir + "MaterialShaderTable.csv", sb.ToString(), Encoding.UTF8);
			Debug.LogFormat("结果文件被存储到：{0}", Defines.EditorOutputDir + "MaterialShaderTable.csv");
		}

		private static void CollectMaterials(string file, Dictionary<Material, List<string>> dl){
			file = file.Replace("\\", "/");
			GameObject go = AssetDatabase.LoadAssetAtPath<GameObject>(file);
			if(go != null){
				// Passing true includes renderers on inactive children.
				Renderer[] rds = go.GetComponentsInChildren<Renderer>(true);
				foreach(Renderer rd in rds){
					Material[] mats = rd.sharedMaterials;
					if(mats != null){
						// For particle renderers only the main and trail materials are recorded. A
						// missing main material is filed under _NullMaterial, while a missing
						// trail material is ignored.
						if(rd is ParticleSystemRenderer){
							ParticleSystemRenderer psr = rd as ParticleSystemRenderer;
							if(psr.sharedMaterial != null){
								AddPrefabMaterial(go, psr.sharedMaterial, dl);
							} else {
								AddPrefabMaterial(go, _NullMaterial, dl);
							}
							if(psr.trailMaterial != null){
								AddPrefabMaterial(go, psr.trailMaterial, dl);
							}
						} else {
							// Every slot of other renderers is recorded, and empty slots go to
							// _NullMaterial.
							foreach(Material mat in mats){
								if(mat != null){
									AddPrefabMaterial(go, mat, dl);
								} else {
									AddPrefabMaterial(go, _NullMaterial, dl);
								}
							}
						}
					} else {
						Debug.LogError("当前文件没有材质球!!!" + file);
					}
				}
			} else {
				Debug.LogError("当前文件不是Prefab!!" + file);
			}
		}

		/// <summary>
		/// Groups prefab names by material, creating the list on first sighting and skipping a name
		/// already present, so two prefabs with the same name appear once.
		/// </summary>
		private static void AddPrefabMaterial(GameObject go, Material m, Dictionary<Material, List<string>> dl){
			List<string> prefabList;
			if(!dl.TryGetValue(m, out prefabList)){
				prefabList = new List<string>();
				dl[m] = prefabList;
			}
			if(prefabList.IndexOf(go.name) < 0){
				prefabList.Add(go.name);
			}
		}

		[MenuItem("Selrifen/ArtChecker/Shader/导出Prefab材质Shader表")]
		public static void ExportAllPrefabMaterialShaderTable() {
			// 收集所有的特效Perfab，然后统计它的所有材质
			string[] fs = Directory.GetFiles(Defines.ResourceVFXPath, "*.prefab", SearchOption.AllDirectories);
			Dictionary<Material, List<string>> dl = new Dictionary<Material, List<string>>();
			// 添加一个空材质
			_NullMaterial = new Material(Shader.Find("Quaviro/FallBack/FBNothing"));
			dl[_NullMaterial] = new List<string>();
			try{
				int i = 0, len = fs.Length;
				foreach(string fn in fs){
					EditorUtility.DisplayProgressBar("处理材质", "正在收集特效的材质" + fn, (float)i / (float)len);
					CollectMaterials(fn, dl);
					i++;
				}
				
				// Model prefabs are added to the same dictionary as effect prefabs, so a material
				// used by both lists names from both.
				fs = Directory.GetFiles(Defines.ResourcePrefabPath, "*.prefab", SearchOption.AllDirectories);
				i = 0;
				len = fs.Length;
				foreach(string fn in fs){
					EditorUtility.DisplayProgressBar("处理材质", "正在收集模型的材质" + fn, (float)i / (float)len);
					CollectMaterials(fn, dl);
					i++;
				}

				// 创建csv内容
				i = 0;
				len = dl.Count;
				StringBuilder sb = new StringBuilder();
				sb.Append("材质名");
				sb.Append(",");
				sb.Append("材质路径");
				sb.Append(",");
				sb.Append("Shader名");
				sb.Append(",");
				sb.Append("Shader路径");
				sb.Append(",");
				sb.Append("模型名字");
				sb.AppendLine();
				foreach(var info in dl){
					Material mat = info.Key;
					// The placeholder has no asset, so its path column comes out empty.
					string fp = AssetDatabase.GetAssetPath(mat);
					if(mat != null){
						
						sb.Append(mat.name);
						sb.Append(",");
						sb.Append(fp);
						sb.Append(",");
						if(mat.shader != null){
							sb.Append(mat.shader.name);
							sb.Append(",");
							sb.Append(AssetDatabase.GetAssetPath(mat.shader));
						} else {
							sb.Append("无Shader");
							sb.Append(",");
							sb.Append("无Shader");
						}
						sb.Append(",");
						List<string> prefabList = dl[mat];
						// Each prefab name is followed by " | ", which leaves a trailing
						// separator.
						foreach(string pn in prefabList){
							sb.Append(pn + " | ");
						}
						sb.AppendLine();
					}
					i++;
					EditorUtility.DisplayProgressBar("处理材质", "正在处理" + fp, (float)i / (float)len);
				}

				EditorUtility.ClearProgressBar(); //消除进度条

				File.WriteAllText(Defines.EditorOutputDir + "PrefabMaterialShaderTable.csv", sb.ToString(), Encoding.UTF8);
				Debug.LogFormat("结果文件被存储到：{0}", Defines.EditorOutputDir + "PrefabMaterialShaderTable.csv");
			}
			finally {
				// Running in finally destroys the in-memory material and clears the field even
				// when collection or writing throws.
				if(_NullMaterial != null){
					GameObject.DestroyImmediate(_NullMaterial);
					_NullMaterial = null;
				}
			}
		}

		/// <summary>
		/// Returns true only when the material's current shader is one of the runtime names and its
		/// bake counterpart is found. For example, a shader at index 2 of CN_RUNTIME_SHADERS
		/// becomes index 2 of CN_BAKE_SHADERS. Null materials and unmatched shaders return false
		/// and stay unchanged.
		/// </summary>
		private static bool ToBakeEx(Material mat) {
			if(mat != null){
				for(int i = 0; i < CN_RUNTIME_SHADERS.Length; i++){
					if(mat.shader.name == CN_RUNTIME_SHADERS[i]){
						Shader s = Shader.Find(CN_BAKE_SHADERS[i]);
						if(s != null){
							mat.shader = s;
							Debug.Log("材质:[" + AssetDatabase.GetAssetPath(mat) + "]的Shader变为:" + CN_BAKE_SHADERS[i]);
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Mirror of ToBakeEx: a bake shader at index i is replaced by the runtime shader at the
		/// same index, if Shader.Find locates it.
		/// </summary>
		private static bool ToRuntimeEx(Material mat) {
			if(mat != null){
				for(int i = 0; i < CN_BAKE_SHADERS.Length; i++){
					if(mat.shader.name == CN_BAKE_SHADERS[i]){
						Shader s = Shader.Find(CN_RUNTIME_SHADERS[i]);
						if(s != null){
							mat.shader = s;
							Debug.Log("材质:[" + AssetDatabase.GetAssetPath(mat) + "]的Shader变为:" + CN_RUNTIME_SHADERS[i]);
							return true;
						}
					}
				}
			}
			return false;
		}
	}
}
