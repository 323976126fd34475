// Stands in for the remote-config service behind ExperimentManager.IRemoteConfigService (no server is
// reached): it assigns no experiment variants, so every experiment variable keeps its default value.
// Compiled with the game assembly, as it implements the game's own interface.
using System;
using System.Collections.Generic;
using DallaVo.Experiments;

internal class RemoteConfigService : ExperimentManager.IRemoteConfigService
{
    public void Fetch(Action<IDictionary<string, string>> onFetched)
    {
        onFetched(new Dictionary<string, string>());
    }
}
