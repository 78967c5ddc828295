namespace Renlelia.PlacingService.Joints
{
    /// <summary>
    /// A rule that ties placed objects together (a marker to its host, two markers apart). The
    /// placing service solves the joints in passes, lower weights first, until every joint is valid.
    /// </summary>
    public interface IJoint
    {
        /// <summary>The order of the joint within a pass: lower weights are solved first.</summary>
        int Weight { get; }

        /// <summary>Whether the joint holds as the objects stand.</summary>
        bool IsValid { get; }

        /// <summary>Whether solving can make the joint hold.</summary>
        bool IsHasSolution { get; }

        /// <summary>Whether the joint is dropped once it has been solved.</summary>
        bool IsEnd { get; }

        /// <summary>Moves the objects toward a state where the joint holds; power (0 to 1) is the strength of the step.</summary>
        void Solve(double power);
    }
}
