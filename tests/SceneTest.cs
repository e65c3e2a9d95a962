using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts a new app: the engine, the store client and the settings empty, the output captured.
/// </summary>
public abstract class SceneTest
{
    protected readonly StringWriter Output = new StringWriter();
    protected AndroidInAppPurchaseManager Store { get { return AndroidInAppPurchaseManager.Client; } }

    protected SceneTest()
    {
        Engine.Reset();
        AndroidInAppPurchaseManager.Reset();
        PlayerPrefs.DeleteAll();
        System.Console.SetOut(Output);
        System.Console.SetError(Output);
    }

    // The scene built and run as the start runs it: Awake, Start, the store connected and restored.
    protected void Start()
    {
        Scene.Build();
        Engine.Run(Program.StepSeconds);
    }

    protected string Said()
    {
        string said = Output.ToString();
        Output.GetStringBuilder().Clear();
        return said;
    }
}
