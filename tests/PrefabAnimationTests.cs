/*
 * Tests the particle-mesh, sub-emitter, particle-scaling, missing-script and legacy-animation
 * tools. Each test builds a Project of plain-text assets, runs the host with arguments it performs
 * in order (-select, -openScene, -executeMenuItem), and then reads back the files or output. One
 * test calls ScriptCleaner directly in this process instead. That test swaps the working directory
 * and console around the calls and restores them afterwards. Shared template strings and helpers
 * let the expected files be built from the same text the assets were written from.
 */
using System;
using System.IO;
using ArtCheckerEditor;
using Xunit;

namespace ArtChecker.Tests
{
    /// <summary>Prefab, particle, script and animation tools, run from the host.</summary>
    public class PrefabAnimationTests
    {
        /// <summary>
        /// The folder the mesh check scans. The report's folder row shows it without the trailing
        /// slash, while prefab paths are built by appending to it.
        /// </summary>
        const string Vfx = "Assets/GameAssets/Resources/VFX/";
        const string PrefabDir = "Assets/GameAssets/Resources/Prefab/";

        [Fact]
        public void ParticleMeshCheckerListsMeshesFromOutsideTheVfxFolder()
        {
            using (Project p = new Project())
            {
                // Three meshes get GUIDs: rock and body under object/, and spark under vfx/.
                // bad.prefab uses the object meshes through a mesh filter, an inactive skinned
                // renderer and a particle renderer. That particle renderer's first mesh entry
                // matches no registered asset. good.prefab uses only the vfx mesh.
                p.Asset("Assets/GameAssets/RawResources/object/rock.fbx", "e0000000000000000000000000000001", "")
                    .Asset("Assets/GameAssets/RawResources/object/body.fbx", "e0000000000000000000000000000002", "")
                    .Asset("Assets/GameAssets/RawResources/vfx/spark.fbx", "e0000000000000000000000000000003", "")
                    .Write(Vfx + "bad.prefab", "GameObject: Bad\n  GameObject: Rock\n    MeshFilter:\n      sharedMesh: e0000000000000000000000000000001\n    MeshRenderer:\n"
                        + "  GameObject: Body\n    active: 0\n    SkinnedMeshRenderer:\n      sharedMesh: e0000000000000000000000000000002\n"
                        + "  GameObject: Burst\n    ParticleSystemRenderer:\n      meshes: 0000000000000000e000000000000000, e0000000000000000000000000000001\n")
                    .Write(Vfx + "Sub/good.prefab", "GameObject: Good\n  ParticleSystemRenderer:\n    meshes: e0000000000000000000000000000003\n");

                p.Run("-executeMenuItem", "Selrifen/ArtChecker/特效/检查特效引用的Mesh");

                string[] rows = p.Read("EditorOut/ParticleMeshChecker.csv").Split('\n');
                // Rows end in \r because the split is on \n only, so each line keeps the carriage
                // return before it. The folder row's 2 matches the two prefabs below VFX, Sub
                // included.
                Assert.Equal(new[] { "序号,特效,关联Mesh路径(以|分割)\r", "0,Assets/GameAssets/Resources/VFX,2\r" }, new[] { rows[0], rows[1] });
                // Only the row's ending is checked, not its index. Each object with a mesh outside
                // the vfx folder is listed as Name:::path|. The inactive Body is included, and
                // Burst's unmatched first entry adds nothing.
                Assert.EndsWith("," + Vfx + "bad.prefab,Rock:::Assets/GameAssets/RawResources/object/rock.fbx|Body:::Assets/GameAssets/RawResources/object/body.fbx|"
                    + "Burst:::Assets/GameAssets/RawResources/object/rock.fbx|\r", rows[2]);
                // Four pieces: the header, the folder row, the single prefab row, and the empty
                // string after the final newline. good.prefab adds no row.
                Assert.Equal(4, rows.Length);
            }
        }

        [Fact]
        public void SubemitterCheckReportsASubEmitterSharedByTwoEnabledSystems()
        {
            using (Project p = new Project())
            {
                // A and B both have sub-emitters enabled and both list Sub. C lists Other but has
                // the flag at 0, so Other is referenced by enabled A alone.
                p.Write(Vfx + "fx.prefab", "GameObject: Fx\n"
                    + "  GameObject: A\n    ParticleSystem:\n      subEmittersEnabled: 1\n      subEmitters: Fx/Sub, Fx/Other\n"
                    + "  GameObject: B\n    ParticleSystem:\n      subEmittersEnabled: 1\n      subEmitters: Fx/Sub\n"
                    + "  GameObject: C\n    ParticleSystem:\n      subEmittersEnabled: 0\n      subEmitters: Fx/Other\n"
                    + "  GameObject: Sub\n    ParticleSystem:\n  GameObject: Other\n    ParticleSystem:\n");

                string output = p.Run("-executeMenuItem", "Selrifen/ArtChecker/特效/检查子特效引用");

                // The message names B before A, both referring to the shared Sub.
                Assert.Contains("Error: 特效文件:" + Vfx + "fx.prefab中,子特效:Sub同时被特效:B和A引用.\n", output);
                // C's reference is ignored because its flag is off, so Other is not reported as
                // shared.
                Assert.DoesNotContain("子特效:Other", output);
            }
        }

        /// <summary>
        /// A root system in Local mode and a grandchild in Shape mode. A converted copy therefore
        /// holds exactly two Hierarchy entries, and an untouched copy holds none.
        /// </summary>
        const string Nested = "GameObject: Hero\n  ParticleSystem:\n    scalingMode: Local\n  GameObject: Arm\n    GameObject: Hand\n      ParticleSystem:\n        scalingMode: Shape\n";

        /// <summary>
        /// Writes the same nested prefab in the Prefab folder, in its Sub folder and in
        /// Assets/Other outside it. Also adds a one-object scene to open during the all-prefab run.
        /// </summary>
        static Project ParticlePrefabs()
        {
            return new Project().Write(PrefabDir + "hero.prefab", Nested).Write(PrefabDir + "Sub/fx.prefab", Nested)
                .Write("Assets/Other/fx.prefab", Nested).Write("Assets/s.unity", "GameObject: Light\n");
        }

        static void AssertHierarchy(Project p, string prefab, bool changed)
        {
            string text = p.Read(prefab);
            // Splitting on the marker yields one more piece than there are matches, hence Length -
            // 1. That gives 2 for a converted prefab and 0 for an untouched one.
            Assert.Equal(changed ? 2 : 0, text.Split(new[] { "scalingMode: Hierarchy" }, 0).Length - 1);
        }

        [Fact]
        public void ParticleScalingOfAllPrefabsBecomesHierarchyLeavingNoInstance()
        {
            using (Project p = ParticlePrefabs())
            {
                // File/Save runs after the conversion, so the saved scene shows whether the prefab
                // pass left anything behind in it.
                string output = p.Run("-openScene", "Assets/s.unity", "-executeMenuItem", "Selrifen/ArtChecker/特效/粒子缩放改为Hierarchy/全部Prefab",
                    "-executeMenuItem", "File/Save");

                Assert.Contains("Dialog: ChangeParticle: Change successfully", output);
                AssertHierarchy(p, PrefabDir + "hero.prefab", true);
                AssertHierarchy(p, PrefabDir + "Sub/fx.prefab", true);
                // The copy in Assets/Other lies outside the Prefab folder, so the all-prefab item
                // leaves it alone.
                AssertHierarchy(p, "Assets/Other/fx.prefab", false);
                // The scene keeps only its own object plus the active flag the save writes, so no
                // prefab instance was left in it.
                Assert.Equal("GameObject: Light\n  active: 1\n", p.Read("Assets/s.unity"));
            }
        }

        [Fact]
        public void ParticleScalingOfSelectedPrefabsBecomesHierarchy()
        {
            using (Project p = ParticlePrefabs())
            {
                // The selected prefab is converted even though it lies outside the Prefab folder;
                // hero.prefab is not selected and stays as written.
                string output = p.Run("-select", "Assets/Other/fx.prefab", "-executeMenuItem", "Selrifen/ArtChecker/特效/粒子缩放改为Hierarchy/选中对象");

                Assert.Contains("Dialog: ChangeParticle: Change successfully", output);
                AssertHierarchy(p, "Assets/Other/fx.prefab", true);
                AssertHierarchy(p, PrefabDir + "hero.prefab", false);
            }
        }

        [Fact]
        public void ParticleScalingOfPrefabsBelowSelectedFolderBecomesHierarchy()
        {
            using (Project p = ParticlePrefabs())
            {
                // Selecting the Sub folder converts only prefabs below it, so hero.prefab in the
                // parent folder stays as written.
                string output = p.Run("-select", PrefabDir + "Sub", "-executeMenuItem", "Selrifen/ArtChecker/特效/粒子缩放改为Hierarchy/选中目录");

                Assert.Contains("Dialog: ChangeParticle: Change successfully", output);
                AssertHierarchy(p, PrefabDir + "Sub/fx.prefab", true);
                AssertHierarchy(p, PrefabDir + "hero.prefab", false);
            }
        }

        [Fact]
        public void CheckMissScriptsLogsCountsAndSavesTheScene()
        {
            using (Project p = new Project())
            {
                // Only the first object has missing scripts: the scene is still saved.
                p.Write("Assets/s.unity", "GameObject: A\n  OldScript:\n    speed: 3\n  GoneScript:\nGameObject: B\n  UITexture:\n")
                    .Write("Assets/Hero.prefab", "GameObject: Hero\n  OldScript:\n  GameObject: Arm\n    OldScript:\n    GameObject: Hand\n      OldScript:\n");

                // EditScene makes an unsaved edit in open.unity before the remaining arguments
                // run, as the later ShowNormalScript check shows. Both the scene and the prefab
                // are then selected for the check.
                string output = p.Run(p.EditScene("Assets/open.unity", "-select", "Assets/s.unity", "-select", "Assets/Hero.prefab", "-executeMenuItem", "Selrifen/ArtChecker/检查Miss脚本"));

                // OldScript and GoneScript both count as missing on A, giving 2. A has no
                // children, hence False.
                Assert.Contains("Error: 游戏对象A(包含子对象: False)上有Miss脚本数量:2\n", output);
                // B holds only UITexture, a known component, so B is not reported.
                Assert.DoesNotContain("游戏对象B", output);
                // Hero's count adds its own OldScript to Arm's and Hand's, giving 3. The children
                // flag is True.
                Assert.Contains("Error: 游戏对象Hero(包含子对象: True)上有Miss脚本数量:3\n", output);
                // The saved scene gains active flags but keeps the missing-script entries,
                // including OldScript's speed field.
                Assert.Equal("GameObject: A\n  active: 1\n  OldScript:\n    speed: 3\n  GoneScript:\nGameObject: B\n  active: 1\n  UITexture:\n", p.Read("Assets/s.unity"));
                // The open scene's unsaved edit was saved before s.unity replaced it.
                Assert.Contains("ShowNormalScript:", p.Read("Assets/open.unity"));
            }
        }

        [Fact]
        public void ClearScriptsRemovesListedOrUnlistedMonoBehavioursAndSavesOnlyOnChange()
        {
            using (Project p = new Project())
            {
                // s.unity has Keep and Drop, same.unity has only Keep, and the prefab's child Arm
                // holds a UITexture and a missing script.
                p.Write("Assets/s.unity", "GameObject: Keep\n  UITexture:\nGameObject: Drop\n  UITexture:\n  MeshRenderer:\n")
                    .Write("Assets/same.unity", "GameObject: Keep\n  UITexture:\n")
                    .Write("Assets/Keep.prefab", "GameObject: Keep\n  UITexture:\n  GameObject: Arm\n    UITexture:\n    OldScript:\n");
                // No menu item runs these: other editor code calls them in the editor's process.
                string cwd = Directory.GetCurrentDirectory();
                // The working directory and console output are process-wide, so both are saved
                // here and restored in finally whatever the calls do.
                TextWriter stdout = Console.Out;
                StringWriter log = new StringWriter();
                // The asset paths passed to ScriptCleaner below are relative to the project
                // folder.
                Directory.SetCurrentDirectory(p.Dir);
                Console.SetOut(log);
                try
                {
                    // With false, only objects named in the list are cleaned. Drop loses its
                    // UITexture but keeps its MeshRenderer, and Keep is not touched.
                    ScriptCleaner.ClearOneScene("Assets/s.unity", new[] { "Drop" }, false);
                    // An unsaved edit in the open s.unity is saved before same.unity replaces it.
                    UnityEngine.GameObject.Find("Keep").AddComponent<UnityEngine.MeshFilter>();
                    // same.unity has no Drop, so nothing changes in it and the file is not
                    // rewritten.
                    ScriptCleaner.ClearOneScene("Assets/same.unity", new[] { "Drop" }, false);
                    // With true, the list names objects to spare. Keep keeps its UITexture, while
                    // its child Arm loses its own.
                    ScriptCleaner.ClearOnePrefab("Assets/Keep.prefab", new[] { "Keep" }, true);
                }
                finally
                {
                    Directory.SetCurrentDirectory(cwd);
                    Console.SetOut(stdout);
                }

                // Arm's missing script is a null entry: it is left, not matched or removed.
                Assert.Equal("Error: 从游戏对象Drop(包含子对象: False)清理脚本:Drop\n"
                    + "Dialog: Scene(s) Have Been Modified: Do you want to save the changes you made in the scenes: Assets/s.unity\n"
                    + "Error: 从游戏对象Keep(包含子对象: True)清理脚本:Arm\n", log.ToString());
                // s.unity holds both Drop's removal and the MeshFilter added to Keep. The save
                // prompt logged above wrote them when same.unity replaced it.
                Assert.Equal("GameObject: Keep\n  active: 1\n  UITexture:\n  MeshFilter:\nGameObject: Drop\n  active: 1\n  MeshRenderer:\n", p.Read("Assets/s.unity"));
                // Unchanged, without even the active flag a save would add, so same.unity was not
                // saved.
                Assert.Equal("GameObject: Keep\n  UITexture:\n", p.Read("Assets/same.unity"));
                // Arm's UITexture is gone, the root's stays, and OldScript remains because a
                // missing script is not matched.
                Assert.Equal("GameObject: Keep\n  active: 1\n  UITexture:\n  GameObject: Arm\n    active: 1\n    OldScript:\n", p.Read("Assets/Keep.prefab"));
            }
        }

        /// <summary>
        /// The slots are the clip's name, legacy flag and loop flag. The animation type is 2, wrap
        /// mode is 0, and there is one curve with classID 23 on material._Color.
        /// </summary>
        const string Clip = "AnimationClip:\n  m_Name: {0}\n  m_Legacy: {1}\n  m_AnimationType: 2\n  m_WrapMode: 0\n  m_LoopTime: {2}\n"
            + "  - classID: 23\n    attribute: material._Color\n";
        /// <summary>
        /// Doubled braces stay literal in string.Format. {0} fills the last GUID digit, so 1 refers
        /// to run.anim and 2 to jump.anim.
        /// </summary>
        const string Motion = "  m_Motion: {{fileID: 7400000, guid: f000000000000000000000000000000{0}, type: 2}}\n";

        /// <summary>
        /// run loops and is not legacy, jump does not loop, and old is already legacy.
        /// run.controller uses run only, and two.controller uses run and jump.
        /// </summary>
        static Project AnimationProject()
        {
            return new Project()
                .Asset("Assets/Anim/run.anim", "f0000000000000000000000000000001", string.Format(Clip, "run", 0, 1))
                .Asset("Assets/Anim/jump.anim", "f0000000000000000000000000000002", string.Format(Clip, "jump", 0, 0))
                .Asset("Assets/Anim/old.anim", "f0000000000000000000000000000003", string.Format(Clip, "old", 1, 1))
                .Asset("Assets/Anim/run.controller", "f0000000000000000000000000000011", "AnimatorController:\n" + string.Format(Motion, 1))
                .Asset("Assets/Anim/two.controller", "f0000000000000000000000000000012", "AnimatorController:\n" + string.Format(Motion, 1) + string.Format(Motion, 2));
        }

        /// <summary>
        /// Reads an asset's GUID as the trimmed text after the first "guid: " in its .meta file.
        /// </summary>
        static string Guid(Project p, string asset)
        {
            return File.ReadAllText(p.PathOf(asset + ".meta")).Split(new[] { "guid: " }, 0)[1].Trim();
        }

        [Fact]
        public void ConvertToLegacyAnimationReplacesThePrefabsAnimators()
        {
            using (Project p = AnimationProject())
            {
                p.Write("Assets/Hero.prefab", "GameObject: Hero\n  Animator:\n    runtimeAnimatorController: f0000000000000000000000000000011\n"
                    + "  GameObject: Pet\n    Animator:\n      runtimeAnimatorController: f0000000000000000000000000000012\n");

                string output = p.Run("-select", "Assets/Hero.prefab", "-executeMenuItem", "Selrifen/ArtChecker/动画/转换为Legacy动画");

                // Pet's Animator, whose controller has two motions, is removed with nothing added
                // in its place. The log reports a count of 2.
                Assert.Contains("Error: Error Clip Count:2\n", output);
                // The legacy copy of run sets the legacy flag, type 1, and wrap mode 2 because it
                // loops. It also rewrites the curve to classID 21 on _Color.
                Assert.Equal("AnimationClip:\n  m_Name: run_legacy\n  m_Legacy: 1\n  m_AnimationType: 1\n  m_WrapMode: 2\n  m_LoopTime: 1\n"
                    + "  - classID: 21\n    attribute: _Color\n", p.Read("Assets/Anim/run_legacy.anim"));
                string guid = Guid(p, "Assets/Anim/run_legacy.anim");
                // Hero's Animator becomes an Animation whose clip list and default clip both use
                // the new run_legacy GUID.
                Assert.Equal("GameObject: Hero\n  active: 1\n  Animation:\n    clips: " + guid + "\n    clip: " + guid + "\n"
                    + "  GameObject: Pet\n    active: 1\n", p.Read("Assets/Hero.prefab"));
            }
        }

        [Fact]
        public void ConvertToLegacyAnimationConvertsScenesAndSelectedClips()
        {
            using (Project p = AnimationProject())
            {
                p.Write("Assets/s.unity", "GameObject: Hero\n  Animator:\n    runtimeAnimatorController: f0000000000000000000000000000011\n");

                // jump and old are selected along with the scene. jump is converted on its own,
                // while old is already legacy and gets no copy.
                p.Run(p.EditScene("Assets/open.unity", "-select", "Assets/s.unity", "-select", "Assets/Anim/jump.anim", "-select", "Assets/Anim/old.anim",
                    "-executeMenuItem", "Selrifen/ArtChecker/动画/转换为Legacy动画"));

                string guid = Guid(p, "Assets/Anim/run_legacy.anim");
                Assert.Equal("GameObject: Hero\n  active: 1\n  Animation:\n    clips: " + guid + "\n    clip: " + guid + "\n", p.Read("Assets/s.unity"));
                // jump does not loop, so its legacy copy keeps wrap mode 0.
                Assert.Contains("m_Name: jump_legacy\n  m_Legacy: 1\n  m_AnimationType: 1\n  m_WrapMode: 0\n", p.Read("Assets/Anim/jump_legacy.anim"));
                Assert.False(p.Exists("Assets/Anim/old_legacy.anim"));
                Assert.Contains("ShowNormalScript:", p.Read("Assets/open.unity"));
            }
        }

        [Fact]
        public void CheckLegacyClipLoopSetsWrapModeOfLoopingLegacyClipsOnly()
        {
            using (Project p = AnimationProject())
            {
                // Only old is both legacy and looping. run loops but is not legacy, so it is left
                // as written.
                p.Run("-select", "Assets/Anim/old.anim", "-select", "Assets/Anim/run.anim", "-executeMenuItem", "Selrifen/ArtChecker/动画/检查Legacy动画循环");

                // old's only change is wrap mode 0 becoming 2.
                Assert.Equal(string.Format(Clip, "old", 1, 1).Replace("m_WrapMode: 0", "m_WrapMode: 2"), p.Read("Assets/Anim/old.anim"));
                Assert.Equal(string.Format(Clip, "run", 0, 1), p.Read("Assets/Anim/run.anim"));
            }
        }
    }
}
