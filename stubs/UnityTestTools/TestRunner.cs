// Stand-in for Unity Test Tools' integration-test runner (UnityTest.TestRunner, TestComponent,
// ITestComponent, TestResult, ITestRunnerCallback, TestRunnerCallbackList): the runner holds
// the callbacks that tests register and tells them when a test reports its end through
// IntegrationTest.Pass. It does not look for tests or load scenes.
using System.Collections.Generic;
using UnityEngine;

namespace UnityTest
{
    public interface ITestComponent
    {
    }

    public class TestComponent : MonoBehaviour, ITestComponent
    {
    }

    public class TestResult
    {
    }

    public interface ITestRunnerCallback
    {
        void RunStarted(string platform, List<TestComponent> testsToRun);

        void RunFinished(List<TestResult> testResults);

        void AllScenesFinished();

        void TestStarted(TestResult test);

        void TestFinished(TestResult test);

        void TestRunInterrupted(List<ITestComponent> testsNotRun);
    }

    public class TestRunnerCallbackList
    {
        private readonly List<ITestRunnerCallback> callbacks = new List<ITestRunnerCallback>();

        public void Add(ITestRunnerCallback callback)
        {
            callbacks.Add(callback);
        }

        public void Remove(ITestRunnerCallback callback)
        {
            callbacks.Remove(callback);
        }

        internal void TestFinished(TestResult result)
        {
            foreach (ITestRunnerCallback callback in callbacks.ToArray())
            {
                callback.TestFinished(result);
            }
        }
    }

    public class TestRunner : MonoBehaviour
    {
        public TestRunnerCallbackList TestRunnerCallback = new TestRunnerCallbackList();

        // IntegrationTest.Pass: the running test ended; the registered callbacks hear of it.
        internal static void Report(TestResult result)
        {
            Debug.Log("Integration test passed");
            TestRunner runner = FindObjectOfType<TestRunner>();
            if (runner != null)
            {
                runner.TestRunnerCallback.TestFinished(result);
            }
        }
    }
}

// The project imports this namespace and takes nothing from it; this empty marker type lets it
// exist.
namespace UnityTest.IntegrationTestRunner
{
    internal static class NamespaceMarker
    {
    }
}
