using System;
using System.IO;
using Miroza.UI;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class Play3Scratch
{
    readonly ITestOutputHelper o;
    public Play3Scratch(ITestOutputHelper o) { this.o = o; }

    [Fact]
    public void Explore()
    {
        var player = GameRun.Start();
        ModuleInfo.InitItemData(new StepPointConfigItem { param = "3", name = "30012" });
        LoadSceneManager.Instance.LoadSceneAsyncAndOpenPage("rollerCoasterPlay3", "RollercoasterPlay3Page", false, null, null);
        player.Frames(20);
        string script = File.Exists("/tmp/p3/cmds.txt") ? File.ReadAllText("/tmp/p3/cmds.txt") : "show";
        foreach (string line in script.Split('\n'))
        {
            if (line.Trim().Length == 0) continue;
            foreach (var e in UnityEngine.Debug.exceptions) o.WriteLine("EXC " + e);
            UnityEngine.Debug.exceptions.Clear();
            if (line.StartsWith("!"))
            {
                o.WriteLine(Probe.Run(line.Substring(1).Trim()));
                continue;
            }
            o.WriteLine("> " + line);
            o.WriteLine(player.Execute(line));
        }
        foreach (var e in UnityEngine.Debug.exceptions) o.WriteLine("EXC " + e);
    }
}

public static class Probe
{
    public static string Run(string what)
    {
        var gm = RollercoasterPlay3GameManagerNode.instance;
        var orb = RollercoasterPlay3Orbital.instance;
        switch (what)
        {
            case "car":
                var rb = gm.rollercoasterCar.GetComponent<Rigidbody2D>();
                return "car pos " + gm.rollercoasterCar.transform.position + " v " + rb.velocity + " status " + gm.playingStatu + " stars " + gm.starNum + " ts " + Time.timeScale + " kin " + rb.isKinematic + " grav " + rb.gravityScale + " drag " + rb.drag;
            case "adsorb":
                return "adsorb " + string.Join(" ", orb.allOrbitalAdsorbPoint);
            case "tracks":
                var sb = new System.Text.StringBuilder();
                foreach (Transform g in orb.realOrbitalListGb)
                {
                    sb.AppendLine("group " + g.name + " tag " + g.tag + " pos " + g.position + " children " + g.childCount);
                    foreach (Transform c in g)
                        sb.AppendLine("   " + c.name + " tag " + c.tag + " pos " + c.position + " z " + c.localEulerAngles.z + " size " + ((RectTransform)c).sizeDelta + " ls " + c.lossyScale.x);
                }
                sb.AppendLine("brackets " + orb.bracketListGb.childCount + " all " + orb.allRealOrbitalList.Count);
                return sb.ToString();
            case "props":
                var sb2 = new System.Text.StringBuilder();
                foreach (Transform g in orb.realOrbitalListGb)
                    if (g.tag == "Play3_prop") sb2.AppendLine("prop " + g.name + " pos " + g.position + " z " + g.localEulerAngles.z + " children " + g.childCount + " col " + g.GetComponent<BoxCollider2D>().size);
                sb2.Append("current " + (RollercoasterPlay3Prop.currentProp == null ? "null" : RollercoasterPlay3Prop.currentProp.name + " " + RollercoasterPlay3Prop.currentProp.transform.position));
                return sb2.ToString();
            case "preset":
                return "preset alpha " + gm.presetOrbitalList.GetComponent<UnityEngine.CanvasGroup>().alpha + " children " + gm.presetOrbitalList.childCount + " brackets " + orb.presetBracketListGb.childCount + " real active " + orb.realOrbitalListGb.gameObject.activeSelf + " go " + gm.btnGo.activeSelf;
            case "contacts":
                var f = typeof(Rigidbody2D).Assembly.GetType("UnityEngine.Physics2D").GetField("s_Touching", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
                var dict = (System.Collections.IDictionary)f.GetValue(null);
                var sb3 = new System.Text.StringBuilder();
                foreach (var c in dict.Values)
                {
                    var t = c.GetType();
                    var a = (Collider2D)t.GetField("a").GetValue(c); var b = (Collider2D)t.GetField("b").GetValue(c);
                    sb3.Append(a.name + "/" + b.name + " n" + t.GetField("normal").GetValue(c) + " p" + t.GetField("point").GetValue(c) + "; ");
                }
                return sb3.ToString();
            case "bar":
                return "bar " + ((RectTransform)gm.propBar).anchoredPosition + " w " + ((RectTransform)gm.propBar).rect.width + " menu " + gm.operationMenu.localPosition + " btn " + gm.btnHidePropBar.transform.localEulerAngles;
            case "loop":
                var sb4 = new System.Text.StringBuilder();
                foreach (Transform g in orb.realOrbitalListGb)
                    if (g.tag == "Play3_roundOrbital") sb4.Append("loop " + g.name + " pos " + g.position + " front " + g.GetChild(1).gameObject.activeSelf + " back " + g.GetChild(2).gameObject.activeSelf + " support " + g.GetChild(3).gameObject.activeSelf);
                return sb4.ToString();
            default:
                return "?";
        }
    }
}
