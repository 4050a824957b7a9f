// The start: the host's part of the engine. It makes the first scene, "Title", puts the title's root object in it and
// plays frames on the engine stand-in until nothing is left to do or the frame count (first argument, 600 by default) runs out.
using Belretec.Title;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static int Main(string[] args)
    {
        int frames = args.Length > 0 ? int.Parse(args[0]) : 600;
        var scene = SceneManager.CreateScene("Title");
        SceneManager.SetActiveScene(scene);
        new GameObject("TitleSceneRoot").AddComponent<TitleSceneRoot>();
        int played = PlayerLoopRunner.Run(frames);
        Debug.Log("Frames played: " + played);
        return 0;
    }
}
