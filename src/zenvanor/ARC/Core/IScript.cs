namespace zenvanor.ARC.Core
{
	/// <summary>
	/// The engine-side holder drives a script through these calls.
	/// </summary>
	public interface IScript
	{
		void upd_Init();
		void upd_Tick();
		void upd_TickLate();
		void upd_Enabled();
		void upd_Disabled();
		void upd_Destroyed();
	}
}
