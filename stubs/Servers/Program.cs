// Starts the stand-in servers on 127.0.0.1:
//   Servers --http-port N --tcp-port M [--game-port G] [--room-size R] [--ban NICKNAME]... [--min-client-version V]
//           [--announcements FILE]
// --game-port is the game server's UDP port (18082, Dev.json's game server), --room-size the
// players a room takes (8). --ban makes logins of that account answer Forbidden; --min-client-version makes logins of older
// clients answer BadRequest BR_ACCOUNT_INCOMPATIBLE_VERSION; --announcements reads a JSON array of
// the game's Announcement messages (title, content, language) for GetAnnouncements. Runs until
// the process is stopped.
using System;
using System.Threading;

namespace Servers
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int httpPort = 18080;
            int tcpPort = 18081;
            int gamePort = 18082;
            int roomSize = 8;
            Version minClientVersion = null;
            AccountStore store = new AccountStore();
            for (int i = 0; i < args.Length; i++)
            {
                string value = i + 1 < args.Length ? args[i + 1] : null;
                switch (args[i])
                {
                    case "--http-port":
                        httpPort = int.Parse(value);
                        i++;
                        break;
                    case "--tcp-port":
                        tcpPort = int.Parse(value);
                        i++;
                        break;
                    case "--game-port":
                        gamePort = int.Parse(value);
                        i++;
                        break;
                    case "--room-size":
                        roomSize = int.Parse(value);
                        i++;
                        break;
                    case "--ban":
                        store.Ban(value);
                        i++;
                        break;
                    case "--min-client-version":
                        minClientVersion = Version.Parse(value);
                        i++;
                        break;
                    case "--announcements":
                        foreach (message.Announcement announcement in LitJson.JsonMapper.ToObject<message.Announcement[]>(System.IO.File.ReadAllText(value)))
                        {
                            store.AddAnnouncement(announcement);
                        }
                        i++;
                        break;
                    default:
                        Console.Error.WriteLine("usage: Servers --http-port N --tcp-port M [--game-port G] [--room-size R] [--ban NICKNAME]... [--min-client-version V] [--announcements FILE]");
                        return 2;
                }
            }

            NotificationService notification = new NotificationService(store, tcpPort);
            notification.Start();
            LoginService login = new LoginService(store, httpPort, notification.Port, minClientVersion);
            login.Channel = notification;
            GameServer game = new GameServer(gamePort, roomSize);
            game.Start();
            login.GameServerAddress = "127.0.0.1:" + game.Port;
            login.Start();
            Console.WriteLine("Servers listening: login http://127.0.0.1:" + login.Port + ", notification tcp 127.0.0.1:" + notification.Port + ", game udp 127.0.0.1:" + game.Port);

            ManualResetEvent stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stop.Set();
            };
            stop.WaitOne();
            login.Stop();
            notification.Stop();
            game.Stop();
            return 0;
        }
    }
}
