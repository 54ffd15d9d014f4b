// The start: does the native Android host's part for the scripts and no more. It builds the boot
// scene (Entrance, EntranceMg), runs frames, sends each line typed on standard input ("Method arg")
// to the "MG" object as UnitySendMessage would, and prints every event the app sends to the host
// and every scene it loads. Unless UNITY_WEB_BASE names one, it starts the server stand-in.
using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

static class Program
{
    static void Main()
    {
        if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("UNITY_WEB_BASE")))
            Environment.SetEnvironmentVariable("UNITY_WEB_BASE", new StandIn.Server.GameServer().Start());
        AndroidHost.EventSent += (name, msg) => Console.WriteLine("[host] event " + name + (msg == "" ? "" : " " + msg));
        SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine("[host] scene " + scene.name);

        var lines = new ConcurrentQueue<string>();
        bool ended = false;
        new Thread(() => { string l; while ((l = Console.ReadLine()) != null) lines.Enqueue(l); ended = true; }) { IsBackground = true }.Start();

        new GameObject("EntranceMg").AddComponent<EntranceMg>();
        new GameObject("Entrance").AddComponent<Entrance>();
        int framesLeft = 90;
        while (!ended || !lines.IsEmpty || framesLeft-- > 0)
        {
            EngineLoop.Step(1f / 30f);
            Thread.Sleep(33);
            if (!lines.TryDequeue(out string line) || line.Trim() == "") continue;
            string[] parts = line.Trim().Split(' ', 2);
            Console.WriteLine("[host] send " + parts[0] + " " + (parts.Length > 1 ? parts[1] : ""));
            GameObject mg = GameObject.Find("MG");
            if (mg == null) Console.WriteLine("[host] no MG object");
            else mg.SendMessage(parts[0], parts.Length > 1 ? parts[1] : "", SendMessageOptions.DontRequireReceiver);
            framesLeft = 90;
        }
    }
}
