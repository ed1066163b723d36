// Stand-in for the Amazon GameCircle plugin's GameCircleManager events; the service is never ready.
#pragma warning disable 0067
using System;

public static class GameCircleManager
{
	public static event Action serviceReadyEvent;
}
