/*
 * Holds one database row of size data as a value type, so copying a list of these copies every
 * row.
 */
namespace McKM
{
	public struct RfBarGostSizes
	{
		public string StandardClass { get; set; }
		public string YieldStress { get; set; }
		public string TensileStrength { get; set; }
		public string TensileStrain { get; set; }
		public string HorizontalBarDesignation { get; set; }
		public string Material { get; set; }
		public bool DiameterRecommended { get; set; }
		public double Diameter { get; set; }
		public double SectionArea { get; set; }
		public double RunningMeterMass { get; set; }
		public string BarDesignation { get; set; }
		public string Standard { get; set; }
		public string BendRadiusCoefficient { get; set; }
	}
}
