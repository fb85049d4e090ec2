// Stand-in for Unity Test Tools' IntegrationTest: the attributes that mark the project's
// integration tests, and Pass, which ends the running test.
//
// The project's files use both `using IntegrationTest;` with [DynamicTest], [Timeout],
// [ExcludePlatform] and [ExpectExceptions], which needs a namespace IntegrationTest, and
// `IntegrationTest.Pass()` and [IntegrationTest.DynamicTest(...)] from inside
// net.fendenor.ginrummy.test, which need a class. So the attributes live in the namespace
// IntegrationTest, and a class IntegrationTest in the tests' own namespace (found there before the
// global namespace) holds Pass and the same attributes as nested types.
using System;
using UnityEngine;
using UnityTest;

namespace IntegrationTest
{
    // Marks a test that the runner makes in the named scene.
    [AttributeUsage(AttributeTargets.Class)]
    public class DynamicTestAttribute : Attribute
    {
        public DynamicTestAttribute(string sceneName)
        {
        }
    }

    // The seconds the test may run before it counts as failed.
    [AttributeUsage(AttributeTargets.Class)]
    public class TimeoutAttribute : Attribute
    {
        public TimeoutAttribute(float seconds)
        {
        }
    }

    // The platforms the test does not run on.
    [AttributeUsage(AttributeTargets.Class)]
    public class ExcludePlatformAttribute : Attribute
    {
        public ExcludePlatformAttribute(params RuntimePlatform[] platformsToExclude)
        {
        }
    }

    // The logged exception messages that do not fail the test.
    [AttributeUsage(AttributeTargets.Class)]
    public class ExpectExceptionsAttribute : Attribute
    {
        public ExpectExceptionsAttribute(params string[] exceptionTypeNames)
        {
        }
    }
}

namespace net.fendenor.ginrummy.test
{
    public static class IntegrationTest
    {
        public static void Pass()
        {
            TestRunner.Report(new TestResult());
        }

        public class DynamicTestAttribute : global::IntegrationTest.DynamicTestAttribute
        {
            public DynamicTestAttribute(string sceneName) : base(sceneName)
            {
            }
        }

        public class TimeoutAttribute : global::IntegrationTest.TimeoutAttribute
        {
            public TimeoutAttribute(float seconds) : base(seconds)
            {
            }
        }

        public class ExcludePlatformAttribute : global::IntegrationTest.ExcludePlatformAttribute
        {
            public ExcludePlatformAttribute(params RuntimePlatform[] platformsToExclude) : base(platformsToExclude)
            {
            }
        }
    }
}
