/*
 * Tests the scene shader report, the bake and runtime shader switches for scene and selected
 * materials, the material and prefab shader tables, and the render-settings window. Every test
 * builds a Project from text materials, scenes and prefabs. It then runs the host with arguments
 * it performs in order: -openScene, -select, -executeMenuItem, -openFile and -click. Results are
 * compared against rewritten assets or reports under EditorOut. Helpers fix one scene layout and
 * the report row format, so the expected text is assembled rather than copied.
 */
using System.IO;
using Xunit;

namespace ArtChecker.Tests
{
    /// <summary>Scene, material and renderer tools, run from the host.</summary>
    public class SceneMaterialTests
    {
        /// <summary>
        /// GUIDs of the three report materials, used in the scenes' renderer material lists.
        /// </summary>
        const string Legacy = "a0000000000000000000000000000001", Ares = "a0000000000000000000000000000002", Std = "a0000000000000000000000000000003";
        const string MatDir = "Assets/GameAssets/RawResources/mat/";
        const string SceneDir = "Assets/GameAssets/RawResources/scene/";

        /// <summary>
        /// One report line: node name, node path, shader name and material path, each label
        /// followed by its value and four spaces, ending in a newline.
        /// </summary>
        static string Row(string node, string path, string shader, string mat)
        {
            return "节点名字： " + node + "    节点路径： " + path + "    shader名字： " + shader + "    材质球路径： " + MatDir + mat + "    \n";
        }

        [Fact]
        public void CheckSceneShaderListsForeignShadersOfEveryScene()
        {
            using (Project p = new Project())
            {
                // Three materials use a legacy shader, the Ares shader and Standard. Scene a mixes
                // renderer kinds, b uses Standard, and c uses only the Ares material.
                p.Material(MatDir + "legacy.mat", Legacy, "Legacy Shaders/Diffuse")
                    .Material(MatDir + "ares.mat", Ares, "Ares/Scene/Diffuse_Normal")
                    .Material(MatDir + "std.mat", Std, "Standard")
                    // A MeshRenderer without a MeshFilter comes first: only that renderer is skipped.
                    .Write(SceneDir + "a.unity", "GameObject: SceneRoot\n  GameObject: Broken\n    MeshRenderer:\n      sharedMaterials: " + Legacy + "\n"
                        + "  GameObject: Props\n    GameObject: Tree\n      MeshFilter:\n      MeshRenderer:\n        sharedMaterials: " + Legacy + ", " + Ares + "\n"
                        + "    GameObject: Body\n      SkinnedMeshRenderer:\n        sharedMaterials: " + Std + "\n"
                        + "    GameObject: Fx\n      ParticleSystemRenderer:\n        sharedMaterials: " + Std + "\n      TrailRenderer:\n        sharedMaterials: " + Legacy + "\n")
                    .Write(SceneDir + "b.unity", "GameObject: SceneRoot\n  GameObject: Rock\n    MeshFilter:\n    MeshRenderer:\n      sharedMaterials: " + Std + "\n")
                    .Write(SceneDir + "c.unity", "GameObject: SceneRoot\n  GameObject: Clean\n    MeshFilter:\n    MeshRenderer:\n      sharedMaterials: " + Ares + "\n");

                // The scene edit from EditScene is made first. The check item then visits every
                // scene under the scene folder.
                string output = p.Run(p.EditScene("Assets/open.unity", "-executeMenuItem", "Selrifen/ArtChecker/检查场景Shader", "-select", "SceneRoot/Props/Tree"));

                Assert.Equal(0, p.ExitCode);
                Assert.Contains("Dialog: CheckSceneShader: Check All Scene Shader successfully", output);
                // Only non-Ares shaders are listed. Tree lists just its legacy slot. Body and Fx
                // need no MeshFilter, and Fx lists its particle renderer before its trail
                // renderer. c.unity has nothing to report, so it gets no section.
                Assert.Equal("a场景包含的UnityShader：\n"
                    + Row("Tree", "SceneRoot/Props/Tree", "Legacy Shaders/Diffuse", "legacy.mat")
                    + Row("Body", "SceneRoot/Props/Body", "Standard", "std.mat")
                    + Row("Fx", "SceneRoot/Props/Fx", "Standard", "std.mat")
                    + Row("Fx", "SceneRoot/Props/Fx", "Legacy Shaders/Diffuse", "legacy.mat")
                    + "\nb场景包含的UnityShader：\n"
                    + Row("Rock", "SceneRoot/Rock", "Standard", "std.mat") + "\n",
                    p.Read("EditorOut/CheckSceneShaderTable.csv"));
                // The open scene's unsaved edit was saved before the first scene replaced it.
                Assert.Contains("ShowNormalScript:", p.Read("Assets/open.unity"));
            }
        }

        /// <summary>A scene whose SceneRoot has a mesh renderer (two slots) and a skinned one, and a mesh renderer outside SceneRoot.</summary>
        static Project SceneWithMaterials(string wall, string second, string hero, string outside)
        {
            // normal.shader declares Ares/Scene/Diffuse_Normal, the shader the runtime switch is
            // allowed to target. Outside sits beside SceneRoot, not under it.
            return new Project()
                .Material("Assets/Mat/wall.mat", "b0000000000000000000000000000001", wall)
                .Material("Assets/Mat/second.mat", "b0000000000000000000000000000002", second)
                .Material("Assets/Mat/hero.mat", "b0000000000000000000000000000003", hero)
                .Material("Assets/Mat/outside.mat", "b0000000000000000000000000000004", outside)
                .Write("Assets/Shaders/normal.shader", "Shader \"Ares/Scene/Diffuse_Normal\" {\n}\n")
                .Write("Assets/s.unity", "GameObject: SceneRoot\n  GameObject: Wall\n    MeshFilter:\n    MeshRenderer:\n"
                    + "      sharedMaterials: b0000000000000000000000000000001, b0000000000000000000000000000002\n"
                    + "  GameObject: Hero\n    SkinnedMeshRenderer:\n      sharedMaterials: b0000000000000000000000000000003\n"
                    + "GameObject: Outside\n  MeshFilter:\n  MeshRenderer:\n    sharedMaterials: b0000000000000000000000000000004\n");
        }

        /// <summary>
        /// A material file's second line is its shader line, compared with its two-space indent.
        /// </summary>
        static string ShaderOf(Project p, string mat) { return p.Read("Assets/Mat/" + mat).Split('\n')[1]; }

        [Fact]
        public void SceneToBakeSwitchesTheFirstMaterialOfEachRenderer()
        {
            // Only first slots under SceneRoot switch: wall's Normal and hero's AlphaBlend, giving
            // 2. second is wall's second slot, and outside is not under SceneRoot.
            using (Project p = SceneWithMaterials("Ares/Scene/Diffuse_Normal", "Ares/Scene/Diffuse_AlphaTest", "Ares/Scene/Diffuse_AlphaBlend", "Ares/Scene/Diffuse_Normal"))
            {
                string output = p.Run("-openScene", "Assets/s.unity", "-executeMenuItem", "Selrifen/ArtChecker/Shader/场景材质转烘焙Shader");

                Assert.Contains("转换Shader的材质数量为: 2\n", output);
                Assert.Equal("  shader: Legacy Shaders/Diffuse", ShaderOf(p, "wall.mat"));
                // AlphaBlend maps to the transparent legacy shader, while Normal maps to plain
                // Diffuse.
                Assert.Equal("  shader: Legacy Shaders/Transparent/Diffuse", ShaderOf(p, "hero.mat"));
                Assert.Equal("  shader: Ares/Scene/Diffuse_AlphaTest", ShaderOf(p, "second.mat"));
                Assert.Equal("  shader: Ares/Scene/Diffuse_Normal", ShaderOf(p, "outside.mat"));
            }
        }

        [Fact]
        public void SceneToRuntimeLeavesMaterialsWhoseRuntimeShaderIsNotDeclared()
        {
            // wall maps back to Diffuse_Normal, which normal.shader declares, giving 1. hero's
            // transparent shader maps to no declared shader file, so it stays.
            using (Project p = SceneWithMaterials("Legacy Shaders/Diffuse", "Legacy Shaders/Diffuse", "Legacy Shaders/Transparent/Diffuse", "Legacy Shaders/Diffuse"))
            {
                string output = p.Run("-openScene", "Assets/s.unity", "-executeMenuItem", "Selrifen/ArtChecker/Shader/场景材质转运行时Shader");

                Assert.Contains("转换Shader的材质数量为: 1\n", output);
                Assert.Equal("  shader: Ares/Scene/Diffuse_Normal", ShaderOf(p, "wall.mat"));
                Assert.Equal("  shader: Legacy Shaders/Transparent/Diffuse", ShaderOf(p, "hero.mat"));
                Assert.Equal("  shader: Legacy Shaders/Diffuse", ShaderOf(p, "second.mat"));
            }
        }

        [Fact]
        public void SelectedToBakeConvertsTheSelectedMaterial()
        {
            using (Project p = SceneWithMaterials("Ares/Scene/Diffuse_Normal", "Ares/Scene/Diffuse_Normal", "Standard", "Standard"))
            {
                string output = p.Run("-select", "Assets/Mat/wall.mat", "-executeMenuItem", "Selrifen/ArtChecker/Shader/选中材质转烘焙Shader");

                // The count is shown as converted/examined: one selected material, one converted.
                Assert.Contains("转换Shader的材质数量为: 1/1\n", output);
                Assert.Equal("  shader: Legacy Shaders/Diffuse", ShaderOf(p, "wall.mat"));
                Assert.Equal("  shader: Ares/Scene/Diffuse_Normal", ShaderOf(p, "second.mat"));
            }
        }

        [Fact]
        public void SelectedToRuntimeConvertsTheMaterialsOfTheSelectedFolderOnly()
        {
            // Only wall has a legacy shader among the four materials directly in Assets/Mat.
            using (Project p = SceneWithMaterials("Legacy Shaders/Diffuse", "Standard", "Standard", "Standard"))
            {
                p.Material("Assets/Mat/Sub/deep.mat", "b0000000000000000000000000000005", "Legacy Shaders/Diffuse");

                string output = p.Run("-select", "Assets/Mat", "-executeMenuItem", "Selrifen/ArtChecker/Shader/选中材质转运行时Shader");

                // 1/4 counts only the folder's own four files. deep.mat in Sub is neither counted
                // nor converted.
                Assert.Contains("转换Shader的材质数量为: 1/4\n", output);
                Assert.Equal("  shader: Ares/Scene/Diffuse_Normal", ShaderOf(p, "wall.mat"));
                Assert.Equal("  shader: Legacy Shaders/Diffuse", ShaderOf(p, "Sub/deep.mat"));
            }
        }

        [Fact]
        public void ExportMaterialShaderTableListsTheRawResourceMaterials()
        {
            using (Project p = new Project())
            {
                // Only materials under RawResources are listed, so out.mat is left out.
                p.Material("Assets/GameAssets/RawResources/x/d.mat", "c0000000000000000000000000000001", "Legacy Shaders/Diffuse")
                    .Material("Assets/GameAssets/RawResources/y/n.mat", "c0000000000000000000000000000002", "Ares/Scene/Diffuse_Normal")
                    .Material("Assets/Mat/out.mat", "c0000000000000000000000000000003", "Standard")
                    .Write("Assets/Shaders/normal.shader", "Shader \"Ares/Scene/Diffuse_Normal\" {\n}\n");

                p.Run("-executeMenuItem", "Selrifen/ArtChecker/Shader/导出材质Shader表");

                string table = p.Read("EditorOut/MaterialShaderTable.csv");
                Assert.StartsWith("材质名,材质路径,Shader名,Shader路径\n", table);
                // Material paths use backslashes. A built-in shader reports
                // Resources/unity_builtin_extra, while a project shader reports its file path.
                Assert.Contains("\nd,Assets\\GameAssets\\RawResources\\x\\d.mat,Legacy Shaders/Diffuse,Resources/unity_builtin_extra\n", table);
                Assert.Contains("\nn,Assets\\GameAssets\\RawResources\\y\\n.mat,Ares/Scene/Diffuse_Normal,Assets/Shaders/normal.shader\n", table);
                // A header plus two rows, each ending in a newline.
                Assert.Equal(3, table.Split('\n').Length - 1);
            }
        }

        [Fact]
        public void ExportPrefabMaterialShaderTableNamesThePrefabsOfEachMaterial()
        {
            using (Project p = new Project())
            {
                // trail.mat is reached only through a particle trail slot. Hero's mesh renderer
                // has body.mat and a 0 entry.
                p.Material("Assets/Mat/trail.mat", "d0000000000000000000000000000001", "Legacy Shaders/Diffuse")
                    .Material("Assets/Mat/body.mat", "d0000000000000000000000000000002", "Standard")
                    .Write("Assets/GameAssets/Resources/VFX/Fx.prefab", "GameObject: Fx\n  ParticleSystemRenderer:\n    trailMaterial: d0000000000000000000000000000001\n")
                    .Write("Assets/GameAssets/Resources/Prefab/Hero.prefab", "GameObject: Hero\n  GameObject: Body\n    MeshRenderer:\n"
                        + "      sharedMaterials: d0000000000000000000000000000002, 0\n");

                p.Run("-executeMenuItem", "Selrifen/ArtChecker/Shader/导出Prefab材质Shader表");

                // The no-shader row gathers Fx and Hero, with Hero's entry coming from its 0 slot.
                // Each real material then names only the prefabs that use it, joined with " | ".
                Assert.Equal("材质名,材质路径,Shader名,Shader路径,模型名字\n"
                    + ",,无Shader,无Shader,Fx | Hero | \n"
                    + "trail,Assets/Mat/trail.mat,Legacy Shaders/Diffuse,Resources/unity_builtin_extra,Fx | \n"
                    + "body,Assets/Mat/body.mat,Standard,Resources/unity_builtin_extra,Hero | \n",
                    p.Read("EditorOut/PrefabMaterialShaderTable.csv"));
            }
        }

        const string PrefabDir = "Assets/GameAssets/Resources/Prefab/";
        /// <summary>
        /// A root MeshRenderer and a child Body with a SkinnedMeshRenderer.
        /// </summary>
        const string Renderers = "  MeshRenderer:\n  GameObject: Body\n    SkinnedMeshRenderer:\n";
        /// <summary>
        /// The settings written to a processed mesh renderer.
        /// </summary>
        const string MeshOff = "    shadowCastingMode: Off\n    receiveShadows: 0\n    motionVectorGenerationMode: ForceNoMotion\n    reflectionProbeUsage: Off\n";
        /// <summary>
        /// The settings written to a processed skinned renderer, adding skinnedMotionVectors. Both
        /// renderer kinds get motion vectors forced off.
        /// </summary>
        const string SkinOff = "      shadowCastingMode: Off\n      receiveShadows: 0\n      reflectionProbeUsage: Off\n"
            + "      motionVectorGenerationMode: ForceNoMotion\n      skinnedMotionVectors: 0\n";

        [Fact]
        public void RenderWindowProcessesTheChosenPrefab()
        {
            using (Project p = new Project())
            {
                p.Write(PrefabDir + "hero.prefab", "GameObject: hero\n" + Renderers);

                // A copy outside the project's Assets folder, under one whose name ends in "Assets", is not taken.
                Assert.Contains("[HelpBox Error] To process a specified file,you should select a file first!",
                    p.Run("-executeMenuItem", "Selrifen/ArtChecker/Render处理", "-openFile", p.PathOf("Old" + PrefabDir + "hero.prefab"), "-click", "Select"));
                // -openFile answers the window's file dialog. Select then takes the file, and
                // Process Single applies the settings to it.
                string output = p.Run("-executeMenuItem", "Selrifen/ArtChecker/Render处理", "-openFile", p.PathOf(PrefabDir + "hero.prefab"),
                    "-click", "Select", "-click", "Process Single");

                Assert.Equal(0, p.ExitCode);
                Assert.Contains("[Button] Select->hero.prefab\n", output);
                // The prefab's skinned renderer also gets updateWhenOffscreen 1.
                Assert.Equal("GameObject: hero\n  active: 1\n  MeshRenderer:\n" + MeshOff
                    + "  GameObject: Body\n    active: 1\n    SkinnedMeshRenderer:\n" + SkinOff + "      updateWhenOffscreen: 1\n",
                    p.Read(PrefabDir + "hero.prefab"));
            }
        }

        [Fact]
        public void RenderWindowProcessesTheChosenSceneWithoutOffscreenUpdate()
        {
            using (Project p = new Project())
            {
                p.Write("Assets/GameAssets/ExportResources/Scene/s.unity", "GameObject: Root\n" + Renderers);

                // The open scene's unsaved edit is saved before the chosen scene replaces it.
                p.Run(p.EditScene("Assets/open.unity", "-executeMenuItem", "Selrifen/ArtChecker/Render处理",
                    "-openFile", p.PathOf("Assets/GameAssets/ExportResources/Scene/s.unity"), "-click", "Select", "-click", "Process Single"));

                // The scene's skinned renderer gets the same settings without updateWhenOffscreen.
                Assert.Equal("GameObject: Root\n  active: 1\n  MeshRenderer:\n" + MeshOff
                    + "  GameObject: Body\n    active: 1\n    SkinnedMeshRenderer:\n" + SkinOff,
                    p.Read("Assets/GameAssets/ExportResources/Scene/s.unity"));
                Assert.Contains("ShowNormalScript:", p.Read("Assets/open.unity"));
            }
        }

        [Fact]
        public void RenderWindowProcessesAllAndListsPrefabsWithoutRenderer()
        {
            using (Project p = new Project())
            {
                p.Write(PrefabDir + "hero.prefab", "GameObject: Hero\n" + Renderers)
                    .Write(PrefabDir + "Sub/child.prefab", "GameObject: Child\n  GameObject: Body\n    MeshRenderer:\n")
                    .Write(PrefabDir + "deep.prefab", "GameObject: Deep\n  GameObject: Arm\n    GameObject: Hand\n      MeshRenderer:\n")
                    .Write("Assets/GameAssets/ExportResources/Scene/s.unity", "GameObject: Root\n" + Renderers);

                // Process All runs with no file chosen, so the help box error appears, but prefabs
                // and export scenes are still processed. CheckModelRender then writes the report.
                string output = p.Run("-executeMenuItem", "Selrifen/ArtChecker/Render处理", "-click", "Process All", "-click", "CheckModelRender");

                Assert.Contains("[HelpBox Error] To process a specified file,you should select a file first!", output);
                Assert.Contains("updateWhenOffscreen: 1", p.Read(PrefabDir + "hero.prefab"));
                Assert.Contains("reflectionProbeUsage: Off", p.Read(PrefabDir + "deep.prefab"));
                Assert.Contains("skinnedMotionVectors: 0", p.Read("Assets/GameAssets/ExportResources/Scene/s.unity"));
                // Only deep.prefab is listed. Its renderer sits two levels below the root, while
                // hero and child have one on the root or a direct child.
                Assert.Equal(PrefabDir + "deep.prefab\n", p.Read("EditorOut/ModelRenderError.txt"));
            }
        }
    }
}
