/// <summary>
/// Settings for a single jump. Each of the three presets builds a new instance, so a caller can
/// change the result without affecting other jumps. Fields a preset does not set stay false or
/// zero.
/// </summary>
public class JumpOption
{
	public bool IsDash;
	public bool IncludeDistance;
	public bool IsPlayingAnimation;
	public bool IsPlayingSound;
	public float JumpTime;
	public bool IsJumpTimeRowApply;
	public float LandingDelay;
	public bool IsSkipLanding;
	public int DistanceBonus;
	public bool IsStartAdvantage;

	public static JumpOption Default
	{
		get
		{
			return new JumpOption
			{
				IncludeDistance = true,
				IsPlayingAnimation = true,
				IsPlayingSound = true,
				JumpTime = G.GameSettings.JumpTime,
				IsJumpTimeRowApply = true
			};
		}
	}

	/// <summary>
	/// Same as Default, except IsDash is true and the jump time comes from DashJumpDelay.
	/// </summary>
	public static JumpOption Dash
	{
		get
		{
			return new JumpOption
			{
				IsDash = true,
				IncludeDistance = true,
				IsPlayingAnimation = true,
				IsPlayingSound = true,
				JumpTime = G.GameSettings.DashJumpDelay,
				IsJumpTimeRowApply = true
			};
		}
	}

	/// <summary>
	/// Like Default, but uses StartAdvantageJumpDelay, sets IsStartAdvantage and sets a
	/// DistanceBonus of 500; IsDash stays false.
	/// </summary>
	public static JumpOption StartAdvantage
	{
		get
		{
			return new JumpOption
			{
				IncludeDistance = true,
				IsPlayingAnimation = true,
				IsPlayingSound = true,
				JumpTime = G.GameSettings.StartAdvantageJumpDelay,
				IsJumpTimeRowApply = true,
				DistanceBonus = 500,
				IsStartAdvantage = true
			};
		}
	}
}
