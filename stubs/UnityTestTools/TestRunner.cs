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
        public TestResult(string name, bool isSuccess)
        {
            Name = name;
            IsSuccess = isSuccess;
        }

        public string Name { get; private set; }

        public bool IsSuccess { get; private set; }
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

        private readonly List<TestResult> results = new List<TestResult>();

        // The results reported so far.
        public List<TestResult> StandInResults
        {
            get { return results; }
        }

        internal static void Report(TestResult result)
        {
            Debug.Log("Integration test " + (result.IsSuccess ? "passed" : "failed") + ": " + result.Name);
            TestRunner runner = FindObjectOfType<TestRunner>();
            if (runner == null)
            {
                return;
            }
            runner.results.Add(result);
            runner.TestRunnerCallback.TestFinished(result);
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
