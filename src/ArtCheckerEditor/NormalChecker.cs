/*
 * Adds a normal-display component to the selected object over two runs. The first run writes the
 * embedded script and refreshes assets so it compiles. A later run resolves the compiled type
 * through ProxyUtils and attaches it.
 */
using UnityEditor;
using UnityEngine;
using System.IO;
using System;
using ArtCheckerEditor.Properties;

namespace ArtCheckerEditor
{
	public class NormalChecker
	{
		[MenuItem("Selrifen/ArtChecker/显示法线")]
		public static void AddShowNormalScript()
		{
			// False means the script was just written and is not compiled yet, so the user is
			// asked to run the command again.
			if(CheckScriptExist())
			{
				GameObject selected = Selection.activeGameObject;
				if(null != selected)
				{
					Type t = ProxyUtils.GetType("ArtCheckerEditor.Proxy.Plugin.ShowNormalScript");
					if(null != t)
					{
						// An existing component is reused, so repeated runs add at most one.
						Component comp = selected.GetComponent(t);
						if(null == comp)
						{
							comp = selected.AddComponent(t);
						}
					}
					else
					{
						Debug.LogError("类型:ArtCheckerEditor.Proxy.Plugin.ShowNormalScript 没有找到.");
					}
                }
				else
				{
					Debug.LogError("没有选择对象.");
				}
			}
			else
			{
                EditorUtility.DisplayDialog("脚本安装", "首次需要安装脚本,展示法线的脚本安装成功,请再次重新执行一次功能!", "关闭");
                AssetDatabase.Refresh(ImportAssetOptions.ForceSynchronousImport);
			}
		}

		private static bool CheckScriptExist()
		{
			try
			{
				string path = Defines.EditorScriptPath + "ShowNormalScript.cs";

				// If writing throws, the exception is logged and true is still returned.
				if(!File.Exists(path))
				{
                    Directory.CreateDirectory(Defines.EditorScriptPath);
                    File.WriteAllText(path , Properties.Resources.ShowNormalScript);
					return false ;
				}
			}
			catch(Exception e)
			{
                Debug.LogException(e);
			}
			return true;
		}
	}
}
