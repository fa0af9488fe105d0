/// <summary>
/// Pairs one sender rank with one receiver rank and fires once two workers are counted.
/// </summary>
public class SendAndReceiveHandler : MPIHandler
{
	public int receiver;
	public int sender;

	public SendAndReceiveHandler()
	{
		maxReadyWorkers = 2;
	}
}
