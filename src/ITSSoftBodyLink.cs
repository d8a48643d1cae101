/// <summary>
/// A link that pulls its two point masses toward its resting distance, by its stiffness.
/// </summary>
public interface ITSSoftBodyLink
{
	ITSSoftBodyPointMass PointMassA { get; }
	ITSSoftBodyPointMass PointMassB { get; }
	float Stiffness { get; set; }
	float RestingDistance { get; set; }
}
