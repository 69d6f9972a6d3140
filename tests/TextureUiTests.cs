/*
 * Drives the art-checking editor tools end to end. Each test builds a throwaway Project, seeds it
 * with files through Write or the WithTexture helper, invokes menu items and window clicks through
 * Run, then checks the logged output and the files written back. WithTexture and Pixels work as a
 * pair: the first writes a known 2x2 ARGB PNG, and the second reads any image back in the same
 * top-left, top-right, bottom-left, bottom-right order, so results compare as a four-colour array.
 * Several tests chain Run calls on one Project, so later steps see files that earlier steps wrote.
 */
using System.Drawing;
using System.Linq;
using System.Drawing.Imaging;
using System.IO;
using Xunit;

namespace ArtChecker.Tests
{
    /// <summary>Texture, name, UI window and normal-script tools, run from the host.</summary>
    public class TextureUiTests
    {
        /// <summary>A 2x2 texture: red, half-transparent green / opaque blue, transparent white (rows top-down).</summary>
        static Project WithTexture(Project p, string relative, bool opaque = false)
        {
            // The folder is created first because the bitmap is saved straight to the path that
            // PathOf maps the relative path to.
            Directory.CreateDirectory(Path.GetDirectoryName(p.PathOf(relative)));
            // 32bpp ARGB keeps the alpha values 128 and 0, so the saved PNG carries real
            // transparency. With opaque set, every alpha becomes 255, which the split tests use to
            // get a texture that yields no alpha image.
            using (Bitmap bmp = new Bitmap(2, 2, PixelFormat.Format32bppArgb))
            {
                bmp.SetPixel(0, 0, Color.FromArgb(255, 255, 0, 0));
                bmp.SetPixel(1, 0, Color.FromArgb(opaque ? 255 : 128, 0, 255, 0));
                bmp.SetPixel(0, 1, Color.FromArgb(255, 0, 0, 255));
                bmp.SetPixel(1, 1, Color.FromArgb(opaque ? 255 : 0, 255, 255, 255));
                bmp.Save(p.PathOf(relative), ImageFormat.Png);
            }
            // Returning the project lets calls nest, as in WithTexture(WithTexture(new Project(),
            // a), b) seeding two textures.
            return p;
        }

        /// <summary>
        /// The expected values use the three-argument Color.FromArgb, which is fully opaque, so the
        /// colour images read here must have alpha 255.
        /// </summary>
        static Color[] Pixels(string path)
        {
            using (Bitmap bmp = new Bitmap(path))
                return new[] { bmp.GetPixel(0, 0), bmp.GetPixel(1, 0), bmp.GetPixel(0, 1), bmp.GetPixel(1, 1) };
        }

        [Fact]
        public void CheckResNameLogsBadNamesBelowTheSelectedFolder()
        {
            using (Project p = new Project())
            {
                // Seven names: one valid, and three expected to be flagged (a space, a '#', and
                // the one-character a.png). The other three must not count: a .meta file and names
                // under comMesh and Shader. That keeps the total at 3.
                foreach (string name in new[] { "good_Name-1@x.png", "bad name.png", "bad#x.png", "a.png", "b c.png.meta", "comMesh/d e.fbx", "Shader/f g.shader" })
                    p.Write("Assets/Art/" + name, "");

                // -select marks a folder, and the check covers the files below it.
                string output = p.Run("-select", "Assets/Art", "-executeMenuItem", "Selrifen/ArtChecker/检查资源名字");

                Assert.Contains("Error: HasWhiteSpace--Assets/Art/bad name.png\n", output);
                Assert.Contains("Error: HasOtherChar--Assets/Art/bad#x.png\n", output);
                Assert.Contains("Error: OnlyOneError--Assets/Art/a.png\n", output);
                Assert.Contains("Error: 总共发现错误名字的个数:3\n", output);
                // The valid name must not appear anywhere in the log, not even as a non-error
                // line.
                Assert.DoesNotContain("good_Name", output);
            }
        }

        [Fact]
        public void RgbaSplitToPngWritesColourAndAlphaImages()
        {
            // Two textures are seeded: t.png with partial alpha, and solid.png with every alpha at
            // 255.
            using (Project p = WithTexture(WithTexture(new Project(), "Assets/Tex/t.png"), "Assets/Tex/solid.png", true))
            {
                // A non-texture selection is logged as an error but does not stop the other
                // selected files from being split.
                p.Write("Assets/Tex/note.txt", "");

                string output = p.Run("-select", "Assets/Tex/t.png", "-select", "Assets/Tex/solid.png", "-select", "Assets/Tex/note.txt",
                    "-executeMenuItem", "Selrifen/ArtChecker/纹理/RGBA拆分/PNG");

                // The colour image drops alpha. Top-right green keeps full RGB even though its
                // source alpha was 128, and the transparent white at bottom-right comes back
                // white.
                Assert.Equal(new[] { Color.FromArgb(255, 0, 0), Color.FromArgb(0, 255, 0), Color.FromArgb(0, 0, 255), Color.FromArgb(255, 255, 255) },
                    Pixels(p.PathOf("Assets/Tex/t_rgb.png")));
                // The alpha image stores each source alpha as grey, so 255, 128, 255, 0 become
                // white, mid grey, white, black.
                Assert.Equal(new[] { Color.FromArgb(255, 255, 255), Color.FromArgb(128, 128, 128), Color.FromArgb(255, 255, 255), Color.FromArgb(0, 0, 0) },
                    Pixels(p.PathOf("Assets/Tex/t_a.png")));
                // For a fully opaque source, only the colour image is written.
                Assert.True(p.Exists("Assets/Tex/solid_rgb.png"));
                Assert.False(p.Exists("Assets/Tex/solid_a.png"));
                Assert.Contains("Error: 文件:Assets/Tex/note.txt;不是纹理!!\n", output);
            }
        }

        [Fact]
        public void RgbaSplitToJpgWritesJpegImages()
        {
            using (Project p = WithTexture(new Project(), "Assets/Tex/t.png"))
            {
                p.Run("-select", "Assets/Tex/t.png", "-executeMenuItem", "Selrifen/ArtChecker/纹理/RGBA拆分/JPG");

                // The encoded format is read from the file, not inferred from its extension.
                using (Image jpg = Image.FromFile(p.PathOf("Assets/Tex/t_rgb.jpg")))
                    Assert.Equal(ImageFormat.Jpeg.Guid, jpg.RawFormat.Guid);
                // JPEG is lossy, so the test only asks that the top-left pixel, alpha 255 in the
                // source, stays near white.
                Color topLeft = Pixels(p.PathOf("Assets/Tex/t_a.jpg"))[0];
                Assert.True(topLeft.R > 200 && topLeft.G > 200, topLeft.ToString());
            }
        }

        [Fact]
        public void RgbaSplitToTgaWritesUncompressedTrueColourFiles()
        {
            using (Project p = WithTexture(new Project(), "Assets/Tex/t.png"))
            {
                p.Run("-select", "Assets/Tex/t.png", "-executeMenuItem", "Selrifen/ArtChecker/纹理/RGBA拆分/TGA");

                // Header: true-colour, 2x2, 24 bits, origin top-left; then BGR rows from the top.
                Assert.Equal(new byte[] { 0, 0, 2, 0, 0, 0, 0, 0, 0, 0, 0, 0, 2, 0, 2, 0, 24, 32,
                    0, 0, 255, 0, 255, 0, 255, 0, 0, 255, 255, 255 }, File.ReadAllBytes(p.PathOf("Assets/Tex/t_rgb.tga")));
                // Skip(18) drops the 18-byte header checked on the colour file above. What remains
                // is one grey triplet per pixel: the source alphas 255, 128, 255, 0 in top-down
                // order.
                Assert.Equal(new byte[] { 255, 255, 255, 128, 128, 128, 255, 255, 255, 0, 0, 0 },
                    File.ReadAllBytes(p.PathOf("Assets/Tex/t_a.tga")).Skip(18));

                // Feeding the TGA output back through the PNG split shows that the tool reads its
                // own TGA files. The pixels survive in order, and the 24-bit file yields no _a
                // image.
                p.Run("-select", "Assets/Tex/t_rgb.tga", "-executeMenuItem", "Selrifen/ArtChecker/纹理/RGBA拆分/PNG");
                Assert.Equal(new[] { Color.FromArgb(255, 0, 0), Color.FromArgb(0, 255, 0), Color.FromArgb(0, 0, 255), Color.FromArgb(255, 255, 255) },
                    Pixels(p.PathOf("Assets/Tex/t_rgb_rgb.png")));
                Assert.False(p.Exists("Assets/Tex/t_rgb_a.png"));
            }
        }

        [Fact]
        public void WrapModeCheckerListsMirroredImagesAndGoesOnPastErrors()
        {
            using (Project p = new Project())
            {
                // Only wrapU differs between the textures: 2 and 3 should be listed and 0 should
                // not. none.jpeg has no .meta at all.
                p.Write("Assets/T/m.png", "").Write("Assets/T/m.png.meta", "guid: 1\n  wrapU: 2\n")
                    .Write("Assets/T/Sub/o.jpg", "").Write("Assets/T/Sub/o.jpg.meta", "guid: 2\n  wrapU: 3\n")
                    .Write("Assets/T/r.tga", "").Write("Assets/T/r.tga.meta", "guid: 3\n  wrapU: 0\n")
                    .Write("Assets/T/none.jpeg", "");

                // No -select is given, yet the subfolder Sub is scanned too.
                string output = p.Run("-executeMenuItem", "Selrifen/ArtChecker/纹理/检查WrapMode");

                // The file without a .meta only logs an error, and the CSV below still holds the
                // other results.
                Assert.Contains("Error: 文件:Assets/T/none.jpeg;处理异常!!\n", output);
                // Rows end in \r\n, so splitting on '\n' leaves a '\r' on each row, hence the
                // expected strings.
                string[] rows = p.Read("EditorOut/TextureWrapModeChecker.csv").Split('\n');
                Assert.Equal("序号,WrapMode,路径\r", rows[0]);
                // Each row is cut at its first comma and the rows are sorted by length, so the
                // test depends on neither the index column nor row order. r.tga, with wrapU 0,
                // must be absent.
                Assert.Equal(new[] { "Mirror,Assets/T/m.png\r", "MirrorOnce,Assets/T/Sub/o.jpg\r" },
                    rows.Skip(1).Where(r => r != "").Select(r => r.Substring(r.IndexOf(',') + 1)).OrderBy(r => r.Length));
            }
        }

        [Fact]
        public void ClearUITextureWindowClearsTexturesOfFormPrefabs()
        {
            // Only the prefab in a subfolder is expected to change; top.prefab, directly in this
            // folder, stays as written.
            const string Form = "Assets/GameAssets/Resources/GameUI/Form/";
            // A UITexture block referencing the guid that the bg.png meta below ties to a real
            // texture.
            const string Uses = "  UITexture:\n    mainTexture: 9a000000000000000000000000000001\n";
            using (Project p = WithTexture(new Project(), "Assets/Tex/bg.png"))
            {
                // login.prefab holds three objects: one using the texture at the top level, the
                // inactive Hidden one using it two spaces deeper, and Plain with an empty
                // UITexture.
                p.Write("Assets/Tex/bg.png.meta", "guid: 9a000000000000000000000000000001\n")
                    .Write(Form + "Login/login.prefab", "GameObject: login\n" + Uses + "  GameObject: Hidden\n    active: 0\n  " + Uses.Replace("\n  ", "\n    ")
                        + "  GameObject: Plain\n    UITexture:\n")
                    .Write(Form + "top.prefab", "GameObject: Top\n" + Uses);

                // -click presses the window button with that label after the menu item opens the
                // window.
                string output = p.Run("-executeMenuItem", "Selrifen/ArtChecker/UI/清除UITexture图片", "-click", "查找GameUI中的Texture");

                // login.prefab is listed once per texture found in it, twice here, before the
                // separator line.
                string listed = "[Label] " + Form + "Login/login.prefab\n";
                Assert.Contains(listed + listed + "[Label] ---", output);
                // The count is 2, matching the listed entries rather than the number of prefabs.
                Assert.Contains("[Label] 共计查找出2个UI包含Texture没被清除\n", output);
                // Every mainTexture line is cleared, including the one under inactive Hidden.
                // Objects without an active line gain active: 1, while Hidden keeps active: 0.
                Assert.Equal("GameObject: login\n  active: 1\n  UITexture:\n  GameObject: Hidden\n    active: 0\n    UITexture:\n"
                    + "  GameObject: Plain\n    active: 1\n    UITexture:\n", p.Read(Form + "Login/login.prefab"));
                Assert.Equal("GameObject: Top\n" + Uses, p.Read(Form + "top.prefab"));
            }
        }

        [Fact]
        public void FindReferencesWindowListsReferencesAndReanalysesTheChosenFolder()
        {
            // Two guids tie the two textures to the files that reference them; Unused is
            // referenced only under Assets/Other.
            const string Used = "9b000000000000000000000000000001", Unused = "9b000000000000000000000000000002";
            const string Item = "Selrifen/ArtChecker/UI/查找资源引用";
            using (Project p = WithTexture(WithTexture(new Project(), "Assets/Tex/used.png"), "Assets/Tex/unused.png"))
            {
                p.Write("Assets/Tex/used.png.meta", "guid: " + Used + "\n").Write("Assets/Tex/unused.png.meta", "guid: " + Unused + "\n")
                    .Write("Assets/GameAssets/RawResources/ui/a.prefab", "GameObject: A\n  UITexture:\n    mainTexture: " + Used + "\n")
                    .Write("Assets/GameAssets/RawResources/mat/m.mat", "Material: m\n  _MainTex: " + Used + "\n  _Mask: " + Used + "\n")
                    .Write("Assets/GameAssets/RawResources/top.prefab", "GameObject: Top\n  UITexture:\n    mainTexture: " + Used + "\n")
                    .Write("Assets/Other/x/y/z.prefab", "GameObject: Z\n  UITexture:\n    mainTexture: " + Unused + "\n");

                // With nothing selected, the window logs an error instead of analysing.
                Assert.Contains("Error: 请先点击需要检查的图片\n", p.Run("-executeMenuItem", Item));

                // As the results show, the first analysis searches under
                // Assets/GameAssets/RawResources, so z.prefab does not count and unused.png is
                // reported as unreferenced.
                string first = p.Run("-select", "Assets/Tex/used.png", "-select", "Assets/Tex/unused.png", "-executeMenuItem", Item, "-click", "分析 - UI");
                Assert.Contains("[Label] Assets/Tex/used.png\n[Label] 当前分析的资源引用信息为：\n", first);
                Assert.Contains("[Label] Assets/GameAssets/RawResources/ui/a.prefab 在此资源中被引用 1 次\n", first);
                // Counts are per reference, not per file: m.mat names the guid in two properties,
                // so it reports 2.
                Assert.Contains("[Label] Assets/GameAssets/RawResources/mat/m.mat 在此资源中被引用 2 次\n", first);
                // A prefab directly in the chosen folder is searched too.
                Assert.Contains("[Label] Assets/GameAssets/RawResources/top.prefab 在此资源中被引用 1 次\n", first);
                Assert.Contains("[Label] 以下为完全没被引用过的资源：\n[Label] Assets/Tex/unused.png\n", first);

                string other = p.Dir + "/Assets/Other";
                // One long run browses up to the project root, down to Assets/Other, chooses it
                // and reanalyses. It then browses into x/y and chooses again without reanalysing.
                // Folder paths here are absolute, built from p.Dir.
                string again = p.Run("-select", "Assets/Tex/used.png", "-select", "Assets/Tex/unused.png", "-executeMenuItem", Item, "-click", "分析 - UI",
                    "-click", "返回上级", "-click", p.Dir, "-click", p.Dir + "/Assets", "-click", other, "-click", "选定目录", "-click", "重新分析 - UI",
                    "-click", other + "/x", "-click", other + "/x/y", "-click", "选定目录");
                // Exit code 0 shows the whole click sequence ran without failing.
                Assert.Equal(0, p.ExitCode);
                // The last choice, x/y, becomes the selected folder, while the result lines below
                // still come from the reanalysis of Assets/Other.
                Assert.Contains("[Label] 当前选中的查找目录是:\n[Label] " + other + "/x/y\n", again);
                Assert.Contains("[Label] 当前预设资源路径为：\n[Label] " + other + "/x\n", again);
                Assert.Contains("[Label] Assets/Tex/unused.png\n[Label] 当前分析的资源引用信息为：\n[Label] " + other + "/x/y/z.prefab 在此资源中被引用 1 次\n", again);
                // With Assets/Other searched, the roles swap: unused.png is found in z.prefab and
                // used.png becomes unreferenced.
                Assert.Contains("[Label] 以下为完全没被引用过的资源：\n[Label] Assets/Tex/used.png\n", again);
            }
        }

        [Fact]
        public void ShowNormalInstallsTheScriptThenAddsItOnce()
        {
            const string Item = "Selrifen/ArtChecker/显示法线";
            using (Project p = new Project())
            {
                // A scene with a root and a child holding a MeshFilter, the child being the target
                // for the added component.
                p.Write("Assets/s.unity", "GameObject: SceneRoot\n  GameObject: Rock\n    MeshFilter:\n");

                // The first run only installs the script file and asks to run again; it must log
                // no error.
                string install = p.Run("-executeMenuItem", Item);
                Assert.Contains("Dialog: 脚本安装: 首次需要安装脚本,展示法线的脚本安装成功,请再次重新执行一次功能!\n", install);
                Assert.DoesNotContain("Error", install);
                Assert.True(p.Exists("Assets/Plugins/Code/SelrifenEditor/ArtCheckerEditor/ShowNormalScript.cs"));
                // Once the script is installed, running without a selection logs an error instead
                // of installing again.
                Assert.Contains("Error: 没有选择对象.\n", p.Run("-executeMenuItem", Item));

                // The item runs twice on the same selection, and File/Save then writes the scene
                // so the result can be read back.
                p.Run("-openScene", "Assets/s.unity", "-select", "SceneRoot/Rock", "-executeMenuItem", Item, "-executeMenuItem", Item, "-executeMenuItem", "File/Save");
                Assert.Equal(0, p.ExitCode);
                // ShowNormalScript appears only once, so the second run adds nothing. Saving also
                // writes active: 1 on each object.
                Assert.Equal("GameObject: SceneRoot\n  active: 1\n  GameObject: Rock\n    active: 1\n    MeshFilter:\n    ShowNormalScript:\n", p.Read("Assets/s.unity"));
            }
        }

        [Fact]
        public void MainFormShowsFocusAndRisingCountsAndKeepsItsHeaderFoldedAcrossRuns()
        {
            const string Item = "Selrifen/ArtChecker/MainForm";
            using (Project p = new Project())
            {
                // Clicking the header toggle folds it: the arrow shows ► and no help boxes are
                // drawn.
                string folded = p.Run("-executeMenuItem", Item, "-click", "MainForm");
                Assert.Contains("[Toggle on] \u25BA <b><size=11>MainForm</size></b>\n", folded);
                Assert.DoesNotContain("[HelpBox", folded);
                // A fresh run with no click is still folded, so the fold state carries across
                // runs.
                Assert.Contains("[Toggle on] \u25BA <b><size=11>MainForm</size></b>\n", p.Run("-executeMenuItem", Item));

                // Clicking again unfolds it (▼). The help boxes then show focus True and both
                // update counters at 2.
                Assert.Contains("[Toggle on] \u25BC <b><size=11>MainForm</size></b>\n[HelpBox Warning] 当前窗体焦点:True\n"
                    + "[HelpBox Warning] 已经更新的次数:2\n[HelpBox Warning] Inspector更新的次数:2\n", p.Run("-executeMenuItem", Item, "-click", "MainForm"));
                // Opening another window after this one moves focus away, so the focus line reads
                // False. The help box is drawn because the header stayed unfolded from the
                // previous run.
                Assert.Contains("[HelpBox Warning] 当前窗体焦点:False\n", p.Run("-executeMenuItem", Item, "-executeMenuItem", "Selrifen/ArtChecker/UI/清除UITexture图片"));
            }
        }
    }
}
