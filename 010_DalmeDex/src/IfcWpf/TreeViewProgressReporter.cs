/*
 * Drives a host progress bar on a 0..100 scale from a count of expected steps, shared through
 * static state by all callers. Start must come first and Stop must come before the next Start,
 * because a second Start is ignored while one is running. DoStep accumulates the position on every
 * call but pushes it to the bar only about ten times over the whole run.
 */
using Pelvira.AplicationServices;
using System;

namespace DalmeDex.IfcWpf
{
    public static class TreeViewProgressReporter
    {
        private static McsProgress m_mcsProgress;

        private const double m_ZERO_VALUE = 0;
        private const double m_RANGE_MAX_VALUE = 100;
        /// <summary>
        /// Number of visible progress updates per run.
        /// </summary>
        private const int m_GRADES_COUNT = 10;

        private static double m_stepsCount;
        private static int m_gradeStepsCount;
        private static int m_gradeStepsCounter;
        private static double m_currentPosition;
        private static bool m_isProgressBarStarted;

        public static void Start(string progressBarText, double stepsCount, bool isModal)
        {
            try
            {
                // Modal runs, a run already in progress and a step count of zero or less are all
                // ignored, so DoStep stays a no-op afterwards.
                if (isModal || m_isProgressBarStarted || stepsCount <= 0)
                {
                    return;
                }
                m_mcsProgress = McContext.GetProgress();
                if (m_mcsProgress == null)
                {
                    return;
                }

                m_currentPosition = 0;
                m_gradeStepsCounter = 0;
                m_mcsProgress.SetPosition(m_currentPosition);
                m_stepsCount = stepsCount;
                m_mcsProgress.SetRange(0, (int)m_RANGE_MAX_VALUE);
                // Example: 250 steps gives 25 steps per visible update. Fewer than 10 steps gives
                // 0, which makes DoStep update on every call.
                m_gradeStepsCount = (int)(m_stepsCount / m_GRADES_COUNT);
                var text = progressBarText ?? string.Empty;
                m_mcsProgress.SetText(text);

                m_isProgressBarStarted = true;
            }
            catch (Exception exception)
            {
                McContext.DebugOutputMessage("TreeViewProgressReporter::Start()::" + exception);
            }
        }

        public static void Stop()
        {
            try
            {
                if (m_mcsProgress == null || !m_isProgressBarStarted)
                {
                    return;
                }

                m_mcsProgress.Stop();
                m_currentPosition = 0;
                m_mcsProgress.SetPosition(m_currentPosition);
                m_stepsCount = 0;

                m_mcsProgress.SetRange(0, (int)m_RANGE_MAX_VALUE);
                m_mcsProgress.SetText(string.Empty);
                m_isProgressBarStarted = false;

                // The progress object is disposed and dropped; the next Start fetches a new one.
                m_mcsProgress.Dispose();
                m_mcsProgress = null;
            }
            catch (Exception exception)
            {
                McContext.DebugOutputMessage("TreeViewProgressReporter::Stop()::" + exception);
            }
        }

        /// <summary>
        /// stagePercent is the share of the bar, out of 100, that the whole run covers; it is also
        /// the cap for the displayed position.
        /// </summary>
        public static void DoStep(double stagePercent = m_RANGE_MAX_VALUE)
        {
            try
            {
                if (m_mcsProgress == null || !m_isProgressBarStarted || stagePercent <= 0)
                {
                    return;
                }

                // Example: with 250 steps and the default 100, each call adds 0.4, so the position
                // is 10 after 25 steps.
                m_currentPosition += stagePercent / m_stepsCount;
                // With a grade size of 0 the counter stays at 0, which equals the grade size, so
                // every call reaches the update below.
                if (m_gradeStepsCount != 0)
                {
                    m_gradeStepsCounter++;
                }

                if (m_gradeStepsCounter == m_gradeStepsCount)
                {
                    // A position beyond stagePercent is not shown, but the counter still restarts.
                    if (m_currentPosition <= stagePercent)
                    {
                        m_mcsProgress.SetPosition(m_currentPosition);
                    }
                    m_gradeStepsCounter = 0;
                }
            }
            catch (Exception exception)
            {
                McContext.DebugOutputMessage("TreeViewProgressReporter::DoStep()::" + exception);
            }
        }
    }
}
