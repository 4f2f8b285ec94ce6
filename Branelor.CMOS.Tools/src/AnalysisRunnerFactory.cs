/*
 * Builds runners from settings objects. A single settings object creates its own runner; a
 * sequence becomes a MultiAnalysisRunner over the non-null runners, kept in input order.
 */
using System.Collections.Generic;

namespace Branelor.CMOS.Tools
{
    public static class AnalysisRunnerFactory
    {
        public static IAnalysisRunner CreateAnalysisRunner(BaseAnalysisSettings set)
        {
            return set.CreateRunner();
        }
        public static IAnalysisRunner CreateAnalysisRunner(IEnumerable<BaseAnalysisSettings> sets)
        {
            Queue<IAnalysisRunner> runners = new Queue<IAnalysisRunner>();
            foreach (var set in sets)
            {
                var runner = CreateAnalysisRunner(set);
                if (runner != null)
                {
                    runners.Enqueue(runner);
                }
            }
            return new MultiAnalysisRunner(runners);
        }
    }
}
