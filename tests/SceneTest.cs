using System;
using UnityEngine;
using Xunit;

// The scene is global, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Each test starts from an empty scene.
    /// </summary>
    public abstract class SceneTest
    {
        protected SceneTest()
        {
            Engine.UnloadScene();
            UnityEngine.Random.InitState(1);
        }
    }
}
