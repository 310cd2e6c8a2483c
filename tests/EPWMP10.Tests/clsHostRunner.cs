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
      string s = Path.Combine(Path.GetTempPath(), "wmp10test-"+Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(s);
      return s;
    }

    //a media file of the given name in the folder
    public static string Media(string sDir, string sName)
    {
      string s = Path.Combine(sDir, sName);
      File.WriteAllText(s, "RIFF");
      return s;
    }

    //sTmp: the player's temp folder, where it keeps its play list
    public static string Run(string sTmp, params string[] commands)
    {
      string sExe = AppDomain.CurrentDomain.BaseDirectory.Replace(Path.Combine("tests", "EPWMP10.Tests"), Path.Combine("example", "EPHost"));
      ProcessStartInfo psi = new ProcessStartInfo("mono", "--debug \""+Path.Combine(sExe, "EPHost.exe")+"\"");
      psi.UseShellExecute = false;
      psi.RedirectStandardInput = true;
      psi.RedirectStandardOutput = true;
      psi.EnvironmentVariables["TMPDIR"] = sTmp;
      using (Process p = Process.Start(psi))
      {
        p.StandardInput.Write(string.Join("\n", commands)+"\n");
        p.StandardInput.Close();
        System.Threading.Tasks.Task<string> t = p.StandardOutput.ReadToEndAsync();
        if (!t.Wait(120000))
          p.Kill();
        return t.Result;
      }
    }
  }
}
