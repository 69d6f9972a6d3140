/*
 * Sets the scaling mode of every ParticleSystem in a prefab's hierarchy to Hierarchy. Three editor
 * menu entries start it: one for all prefabs under one fixed folder, one for the selected objects,
 * and one for the prefabs inside selected folders. Each entry follows the same steps: it takes the
 * prefab asset and instantiates it into the open scene, walks the instance recursively through
 * SetPrefabParticleModel, writes the instance back over the asset with ReplacePrefab, and then
 * destroys the instance. Each entry ends with a dialog.
 */
using UnityEngine;
using UnityEditor;

public class ChangePrefabParticle
{
	/// <summary>
	/// Folder searched by the all-prefabs entry; FindAssets also searches its subfolders.
	/// </summary>
	static string mountPath = "Assets/GameAssets/Resources/Prefab";
	
	/// <summary>
	/// Depth-first walk: the node's own ParticleSystem, if it has one, is switched first, then each
	/// child in order, so every descendant at any depth is reached. A null node ends that branch.
	/// </summary>
	static void SetPrefabParticleModel(GameObject prefab)
	{
		if (prefab == null)
			return;
		
		ParticleSystem particle = prefab.GetComponent<ParticleSystem>();
		if (particle != null)
		{
			particle.scalingMode = ParticleSystemScalingMode.Hierarchy;
		}
		
		for (int i = 0; i < prefab.transform.childCount; i++)
		{
			GameObject chid = prefab.transform.GetChild(i).gameObject;
			SetPrefabParticleModel(chid);
		}
	}
	
	[MenuItem("Selrifen/ArtChecker/特效/粒子缩放改为Hierarchy/全部Prefab")]
	public static void ChangePrefabParticlePrefabs()
	{
		// FindAssets returns GUIDs, not paths, hence the conversion to a path below.
		string[] prefabpaths = AssetDatabase.FindAssets("t:Prefab",new string[]{mountPath});
		for (int i = 0; i < prefabpaths.Length; i++)
		{
			string path = AssetDatabase.GUIDToAssetPath(prefabpaths[i]);	
			GameObject wantchange = AssetDatabase.LoadAssetAtPath(path,typeof(GameObject)) as GameObject;
			
			// The change is made on a scene instance and then pushed back to the asset, not on the
			// asset directly.
			GameObject instance = PrefabUtility.InstantiatePrefab(wantchange) as GameObject;
			SetPrefabParticleModel(instance);
			PrefabUtility.ReplacePrefab(instance,wantchange,ReplacePrefabOptions.Default);
			// The instance only carries the change; destroying it keeps the scene free of leftover
			// copies.
			Object.DestroyImmediate(instance);
			// Progress is (i + 1) / count, so with 4 prefabs the bar reads 0.25 after the first
			// and 1.0 after the last.
			EditorUtility.DisplayProgressBar("ChangeProgress","",(float)(i + 1) / prefabpaths.Length);
		}
		EditorUtility.ClearProgressBar();
		EditorUtility.DisplayDialog("ChangeParticle","Change successfully","OK");
	}

	[MenuItem("Selrifen/ArtChecker/特效/粒子缩放改为Hierarchy/选中对象")]
	public static void ChangePrefabParticleSelectObjs()
	{
		// Each selected GameObject is treated as a prefab asset: it is instantiated, changed and
		// written back in the same way as above.
		GameObject[] objs = Selection.gameObjects;
		for (int i = 0; i < objs.Length; i++)
		{
			GameObject instance = PrefabUtility.InstantiatePrefab(objs[i]) as GameObject;
			SetPrefabParticleModel(instance);
			PrefabUtility.ReplacePrefab(instance,objs[i],ReplacePrefabOptions.Default);
			Object.DestroyImmediate(instance);
			EditorUtility.DisplayProgressBar("ChangeProgress","",(float)(i + 1) / objs.Length);
		}
		EditorUtility.ClearProgressBar();
		EditorUtility.DisplayDialog("ChangeParticle","Change successfully","OK");
	}

	[MenuItem("Selrifen/ArtChecker/特效/粒子缩放改为Hierarchy/选中目录")]
	public static void ChangePrefabParticleDir()
	{
		Object[] objs = Selection.objects;

		if (objs != null)
		{
			for (int i = 0; i < objs.Length; i++)
			{
				Object obj = objs[i];
				
				// For a folder this path is the search root; for a prefab it is only logged.
				string dic = AssetDatabase.GetAssetPath(obj);
				// Anything that is not a GameObject, such as a folder, is searched for prefabs
				// under its path.
				if (obj.GetType() != typeof(GameObject))
				{
					
					string[] prefabpaths = AssetDatabase.FindAssets("t:Prefab",new string[]{dic});
					for (int i1 = 0; i1 < prefabpaths.Length; i1++)
					{
						string path = AssetDatabase.GUIDToAssetPath(prefabpaths[i1]);	
						GameObject wantchange = AssetDatabase.LoadAssetAtPath(path,typeof(GameObject)) as GameObject;
						
						GameObject instance = PrefabUtility.InstantiatePrefab(wantchange) as GameObject;
						SetPrefabParticleModel(instance);
						PrefabUtility.ReplacePrefab(instance,wantchange,ReplacePrefabOptions.Default);
						Object.DestroyImmediate(instance);
						// Unlike the other entries, this bar shows the current path, and it
						// restarts from zero for each selected folder.
						EditorUtility.DisplayProgressBar("ChangeProgress",path,(float)(i1 + 1)/prefabpaths.Length);
					}
					EditorUtility.ClearProgressBar();
				}else if (obj.GetType() == typeof(GameObject))
				{
					GameObject instance = PrefabUtility.InstantiatePrefab(obj) as GameObject;
					SetPrefabParticleModel(instance);
					PrefabUtility.ReplacePrefab(instance , obj , ReplacePrefabOptions.Default);
					Object.DestroyImmediate(instance);
					Debug.Log(dic);
				}else
				{
					Debug.LogError(dic + "====不能进行转换的对象====");
				}
			}
			EditorUtility.DisplayDialog("ChangeParticle","Change successfully","OK");
		}else
		{
			EditorUtility.DisplayDialog("错误","没有选中目录","OK");
		}
	}
}
