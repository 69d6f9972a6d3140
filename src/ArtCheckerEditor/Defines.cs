/*
 * Holds the shared path settings of the art checker tools. The static constructor runs before any
 * member is first used. It replaces WorkDir with the process's current directory plus "/", makes
 * EditorOutputDir absolute under it and creates that folder if it is missing. If creating the
 * folder throws, the exception is logged and output goes to WorkDir itself.
 */
using System.IO;
using System;
using UnityEditor;
using UnityEngine;

namespace ArtCheckerEditor
{
    public class Defines
    {
        #region 常规路径定义

        //美术根目录
        public static string WorkDir = "Client/Main/";

        //资源存放路径
        public static string RawResourcePath = "Assets/GameAssets/RawResources/";
        /// <summary>
        /// Computed once from RawResourcePath's initial value when the type initializes; changing
        /// RawResourcePath later does not update these paths.
        /// </summary>
        public static string RawPlayerPath = RawResourcePath + "player/";
        public static string RawMonsterPath = RawResourcePath + "monster/";
        public static string RawMountPath = RawResourcePath + "mount/";
        public static string RawPetPath = RawResourcePath + "pet/";
        public static string RawObjectPath = RawResourcePath + "object/";
        public static string RawVFXPath = RawResourcePath + "vfx/";
        public static string RawScenePath = RawResourcePath + "scene/";

        //资源实时存放路径
        public static string ResourcePath = "Assets/GameAssets/Resources/";
        public static string ResourceVFXPath = "Assets/GameAssets/Resources/VFX";
        public static string ResourcePrefabPath = "Assets/GameAssets/Resources/Prefab";

        //编辑器脚本路径
        public static string EditorScriptPath = "Assets/Plugins/Code/SelrifenEditor/ArtCheckerEditor/";

        //导出资源路径
        public static string ExportResourcePath = "Assets/GameAssets/ExportResources/";
        public static string ExportScenePath = "Assets/GameAssets/ExportResources/Scene";

        #endregion

        #region 资源文件类型定义

        //常见的目录排除
        public const string CommonExceptionEx = ".svn|.DStore|.DS_Store|.meta|.cs";
        #endregion

        #region 输出定义
        //目标目录
        public static string EditorOutputDir = "EditorOut/";
        #endregion

        static Defines()
        {
            WorkDir = Directory.GetCurrentDirectory() + "/";
            // Example: current directory /proj gives /proj/EditorOut/.
            EditorOutputDir = WorkDir + EditorOutputDir;
            try
            {
                if (Directory.Exists(EditorOutputDir) == false)
                {
                    Directory.CreateDirectory(EditorOutputDir);
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                EditorOutputDir = WorkDir;
                Debug.LogErrorFormat("由于创建目录{0}失败,编辑器输出目录修改为工作目录{1}", "EditorOut", EditorOutputDir);
            }
        }
    }
}
