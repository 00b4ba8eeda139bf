/// <summary>
/// Bounds of a particle's radius, set by the particles' owner; by default any radius stays as it is.
/// </summary>
public class Test {
	public static float MinRadius = float.NegativeInfinity;
	public static float MaxRadius = float.PositiveInfinity;
}
