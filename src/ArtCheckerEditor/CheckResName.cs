/*
 * Checks the name of every non-.meta file under a folder, skipping any path that contains one of
 * the excluded directory fragments. Each name, without its extension, goes through CheckFileName
 * and CheckChar. Failures are logged and collected into a static dictionary keyed by the
 * slash-normalized path. CheckPath clears that dictionary on entry and returns it, so a caller's
 * result is overwritten by the next call.
 */
using UnityEditor;
using UnityEngine;
using System.IO;
using System.Collections.Generic;

namespace ArtCheckerEditor{
	public class CheckResName {
		public enum ErrorCode {
			OK,
			HasWhiteSpace,
			HasFirstError,
			HasOtherChar,
			OnlyOneError,
		}

		static string[] ExcludeDirs = new string[] {
			"/comMesh/",
			"/comTexture/",
			"/Default/",
			"/Shader/",
		};

		static Dictionary<string, ErrorCode> _dict = new Dictionary<string, ErrorCode>();

		//entry
		public static Dictionary<string, ErrorCode> CheckPath(string path) {
			_dict.Clear();
			try
			{
				string[] all_files = Directory.GetFiles(path, "*.*", SearchOption.AllDirectories);

				int count = 0;

				for(int i = 0; i < all_files.Length; i ++)
				{
					if(!all_files[i].EndsWith(".meta")) {
						// Backslashes are normalized first so the forward-slash fragments in
						// ExcludeDirs also match Windows paths.
						all_files[i] = all_files[i].Replace("\\","/");
						bool need_exclude = false;
						foreach(string dir in ExcludeDirs) {
							if(all_files[i].IndexOf(dir) >= 0) {
								need_exclude = true;
								break;
							}
						}
						if(!need_exclude) {
								// The fraction counts all files, .meta ones included, so it grows
								// unevenly; it stays below 1 because i is always less than the
								// length.
								EditorUtility.DisplayProgressBar("检查美术资源名字", "正在处理:" + all_files[i], (float)i / (float)all_files.Length);
								string filename = Path.GetFileNameWithoutExtension(all_files[i]);
								ErrorCode ec = CheckFileName(filename);
								if(ec != ErrorCode.OK){
									_dict[all_files[i]] = ec;
									Debug.LogError(ec.ToString() + "--" + all_files[i]);
									count ++;
								}
						}
					}
				}

				Debug.LogError("总共发现错误名字的个数:" + count);
			}
			finally
			{
				EditorUtility.ClearProgressBar(); //消除进度条
			}
			 return _dict;
		}

		private static ErrorCode CheckFileName(string fileName) {
			// Names of zero or one character fail with OnlyOneError. Longer names stop at the
			// first bad character, e.g. "ab c" returns HasWhiteSpace at index 2.
			if(fileName.Length > 1) {
				for(int i = 0; i < fileName.Length; i++) {
					ErrorCode cc = CheckChar(fileName[i], i);
					if(cc != ErrorCode.OK){
						return cc;
					}
				}
			} else {
				return ErrorCode.OnlyOneError;
			}
			return ErrorCode.OK;
		}

		private static ErrorCode CheckChar(char ch, int idx) {
			if(char.IsWhiteSpace(ch)) {
				return ErrorCode.HasWhiteSpace;
			}

			// Letters and digits in any script pass, as do '_', '@' and '-'. A dot left inside a
			// name, such as "rock.lod1", yields HasOtherChar.
			if(!char.IsLetter(ch) && !char.IsNumber(ch) && ch != '_' && ch != '@' && ch != '-') {
				Debug.LogError("FindInvalidChar:" + ch);
				return ErrorCode.HasOtherChar;
			}
			return ErrorCode.OK;
		}
	}
}
