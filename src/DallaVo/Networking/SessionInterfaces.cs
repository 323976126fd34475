namespace DallaVo.Networking
{
	/// <summary>
	/// Marks a message that a session sends.
	/// </summary>
	public interface ISessionMessage
	{
	}

	/// <summary>
	/// Marks the response a session message receives; response types have a public parameterless
	/// constructor.
	/// </summary>
	public interface ISessionMessageResponse
	{
	}

	/// <summary>
	/// Marks the game-side access to a session held by the CommandSessionManager.
	/// </summary>
	public interface ISessionAccessor
	{
	}
}
