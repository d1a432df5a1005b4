/*
 * Reads developer server lists from the Config/Dev/Dev JSON resource into a shared instance
 * created on first use. Instance builds and initializes the object on its first call and returns
 * the same one afterwards. Game servers and backend servers are parsed in separate try blocks, so
 * a missing or malformed backend list leaves the game servers intact. GetBackendAddress turns the
 * first backend entry into a base address.
 */
using System.Collections.Generic;
using UnityEngine;

public class DevConfig
{
    public struct GameServerInfo
    {
        public string ip;
        public ushort port;
        public string desc;

        public override string ToString()
        {
            return string.Format("{0}:{1}({2})", ip, port, desc);
        }
    }

    public List<GameServerInfo> GameServers = new List<GameServerInfo>();

    public List<GameServerInfo> BackendServers = new List<GameServerInfo>();

    public DevConfig()
    {
    }

    public static DevConfig Instance()
    {
        if (_inst == null)
        {
            var ret = new DevConfig();
            ret.Init();
            _inst = ret;
        }
        return _inst;
    }

    void Init(){
        // load server settings
        var devdata = TsiU.TSingleton<SolneZa.ResourceManager>.instance.LoadJsonResouce("Config/Dev/Dev");
        // Entries added before a failing one stay in the list, since the catch only logs.
        try
        {

            var servers = devdata["GameServers"];
            for (int i = 0; i < servers.Count; ++i)
            {
                var data = servers[i];
                var info = new GameServerInfo();
                info.ip = (string)data["ip"];
                info.port = (ushort)((int)data["port"]);
                info.desc = (string)data["desc"];
                GameServers.Add(info);
            }
        }
        catch (System.Exception e){
            SolneZa.BSLog.GeneralError("Error while parsing Config/Dev/Dev.json: " + e.ToString());
        }

        try
        {
            var servers = devdata["Backend"];
            for (int i = 0; i < servers.Count; ++i)
            {
                var data = servers[i];
                var info = new GameServerInfo();
                info.ip = (string)data["ip"];
                info.port = (ushort)((int)data["port"]);
                info.desc = (string)data["desc"];
                BackendServers.Add(info);
            }
        }
        catch (System.Exception)
        {
            SolneZa.BSLog.GeneralLog("no backend server info in Dev.json");
        }
    }

    public string GetBackendAddress()
    {
        // Only the first backend entry is used; with none, the result is null.
        if (BackendServers.Count < 1)
            return null;

        var port = BackendServers[0].port;
        string api_host = BackendServers[0].ip;
        if (port == 80 || port == 443)
        {
            return api_host + "/";
        }
        else
        {
            return "http://" + api_host + ":" + port + "/";
        }
    }

    private static DevConfig _inst = null;
}
