/*
 * Runs the host with -list, expects a zero exit code, and checks that every menu item of the tool
 * appears in the output as a full menu path on its own line.
 */
using Xunit;

namespace ArtChecker.Tests
{
    public class HostTests
    {
        [Fact]
        public void ListPrintsEveryMenuItem()
        {
            // Each entry gets the common menu prefix in front and a newline after it, so it must
            // match a whole output line. For example, TGA matches only the line that ends in TGA.
            string[] items =
            {
                "检查场景Shader", "Shader/场景材质转烘焙Shader", "Shader/场景材质转运行时Shader", "Shader/选中材质转烘焙Shader",
                "Shader/选中材质转运行时Shader", "Shader/导出材质Shader表", "Shader/导出Prefab材质Shader表", "显示法线",
                "特效/检查特效引用的Mesh", "特效/检查子特效引用", "特效/粒子缩放改为Hierarchy/全部Prefab",
                "特效/粒子缩放改为Hierarchy/选中对象", "特效/粒子缩放改为Hierarchy/选中目录", "纹理/检查WrapMode",
                "UI/清除UITexture图片", "UI/查找资源引用", "检查资源名字", "纹理/RGBA拆分/PNG", "纹理/RGBA拆分/JPG",
                "纹理/RGBA拆分/TGA", "检查Miss脚本", "动画/转换为Legacy动画", "动画/检查Legacy动画循环", "MainForm", "Render处理",
            };
            using (Project p = new Project())
            {
                string output = p.Run("-list");
                Assert.Equal(0, p.ExitCode);
                foreach (string item in items)
                    Assert.Contains("Selrifen/ArtChecker/" + item + "\n", output);
            }
        }
    }
}
