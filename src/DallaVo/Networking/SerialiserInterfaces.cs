namespace DallaVo.Networking
{
	/// <summary>
	/// Marks a request that a transport (such as the RestManager) sends.
	/// </summary>
	public interface ITransportRequest
	{
	}

	/// <summary>
	/// A serialiser for JSON request and response bodies.
	/// </summary>
	public interface IJsonSerialiser : RestManager.ISerialiser
	{
	}

	/// <summary>
	/// A serialiser for XML request and response bodies.
	/// </summary>
	public interface IXmlSerialiser : RestManager.ISerialiser
	{
	}
}
