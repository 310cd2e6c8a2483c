using System;
using System.Diagnostics;
using System.IO;

namespace EPWMP10.Tests
{
  //runs the start program (example/EPHost) with commands and gives what it printed
  public class clsHostRunner
  {
    public static string NewFolder()
    {
      // a fresh GUID name keeps the folders of separate runs apart
      string s = Path.Combine(Path.GetTempPath(), "wmp10test-"+Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(s);
      return s;
    }

    public static void XDoTool(string sArgs)
    {
      // waits at most 20 seconds, then goes on even if xdotool still runs
      Process.Start("xdotool", sArgs).WaitForExit(20000);
    }

    //a media file of the given name in the folder
    public static string Media(string sDir, string sName)
    {
      string s = Path.Combine(sDir, sName);
      File.WriteAllText(s, "RIFF");
      return s;
    }

    //whether a player started with this temp folder still runs
    public static bool PlayerRunning(string sTmp)
    {
      // processes may exit or be unreadable during the scan, hence the caught errors
      foreach (string d in Directory.GetDirectories("/proc"))
      {
        try
        {
          // environ entries end in NUL, so the "\0" keeps one folder from matching a longer one
          if (File.ReadAllText(Path.Combine(d, "cmdline")).Contains("RemoteSkin.exe")
            && File.ReadAllText(Path.Combine(d, "environ")).Contains("TMPDIR="+sTmp+"\0"))
            return true;
        }
        catch (IOException)
        {
        }
        catch (System.UnauthorizedAccessException)
        {
        }
      }
      return false;
    }

    //sTmp: the player's temp folder, where it keeps its play list
    public static string Run(string sTmp, params string[] commands)
    {
      return Run(sTmp, null, commands);
    }

    //during: run on another thread while the start program runs its commands
    public static string Run(string sTmp, System.Threading.ThreadStart during, params string[] commands)
    {
      // relies on example/EPHost being built to the path that mirrors the tests' build folder
      string sExe = AppDomain.CurrentDomain.BaseDirectory.Replace(Path.Combine("tests", "EPWMP10.Tests"), Path.Combine("example", "EPHost"));
      ProcessStartInfo psi = new ProcessStartInfo("mono", "--debug \""+Path.Combine(sExe, "EPHost.exe")+"\"");
      psi.UseShellExecute = false;
      psi.RedirectStandardInput = true;
      psi.RedirectStandardOutput = true;
      psi.EnvironmentVariables["TMPDIR"] = sTmp;
      using (Process p = Process.Start(psi))
      {
        p.StandardInput.Write(string.Join("\n", commands)+"\n");
        // closing input lets the host see the end after the last command
        p.StandardInput.Close();
        // reading starts before during runs, so a full output pipe cannot stall the host
        System.Threading.Tasks.Task<string> t = p.StandardOutput.ReadToEndAsync();
        if (during!=null)
          during();
        // after 120 seconds the host is killed; the result then holds what it printed until then
        if (!t.Wait(120000))
          p.Kill();
        return t.Result;
      }
    }
  }
}
