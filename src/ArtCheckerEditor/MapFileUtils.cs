using System;
using System.Collections.Generic;
using System.IO;
using EditorSharedLibary;

namespace ArtCheckerEditor
{
    /// <summary>
    /// Walks a folder tree and hands its files to a walker; SceneEditorWalker keeps the scene files.
    /// </summary>
    public class MapFileUtils
    {
        public class SceneEditorWalker
        {
            public List<string> fileList = new List<string>();
        }

        /// <summary>
        /// Collects every .unity file below dir, in path order; a missing folder gives none.
        /// </summary>
        public static void WalkTree(string dir, SceneEditorWalker walker)
        {
            List<string> files = FileFinder.GetFiles(dir, "*.unity", SearchOption.AllDirectories);
            files.Sort(StringComparer.Ordinal);
            walker.fileList.AddRange(files);
        }
    }
}
