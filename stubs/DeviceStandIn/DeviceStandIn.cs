// Stand-in for a camera or Radxa ground station (a device is not rebuilt here): a small SSH server
// on 127.0.0.1 that serves a folder as the device's "/". hostname, cat, md5sum and SCP upload and
// download act on that folder for real, "cd /etc && wfb_keygen" writes new random keys, and every
// other command (service restarts, reboot) is appended to commands.log in that folder.
using System.Net;
using System.Net.Sockets;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.DevTunnels.Ssh;
using Microsoft.DevTunnels.Ssh.Events;
using Microsoft.DevTunnels.Ssh.Messages;
using SshBuffer = Microsoft.DevTunnels.Ssh.Buffer;

namespace DeviceStandIn;

public sealed class DeviceServer : IDisposable
{
    private readonly TcpListener listener;
    private readonly string password;
    private readonly SshServerCredentials credentials =
        new(SshAlgorithms.PublicKey.ECDsaSha2Nistp256!.GenerateKeyPair());

    /// <summary>The folder served as the device's "/".</summary>
    public string Root { get; }

    public int Port { get; }

    private DeviceServer(string root, int port, string password)
    {
        Root = root;
        this.password = password;
        listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Port = ((IPEndPoint)listener.LocalEndpoint).Port;
        _ = AcceptAsync();
    }

    /// <summary>Copies stubs/device/&lt;device&gt; to a new temporary folder and serves that copy.</summary>
    public static DeviceServer Start(string device, int port, string password)
    {
        var source = Path.Combine(AppContext.BaseDirectory, "device", device);
        var root = Directory.CreateTempSubdirectory($"device-{device}-").FullName;
        foreach (var file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
        {
            var target = Path.Combine(root, Path.GetRelativePath(source, file));
            Directory.CreateDirectory(Path.GetDirectoryName(target)!);
            File.Copy(file, target);
        }
        return new DeviceServer(root, port, password);
    }

    /// <summary>The local path of a path on the device.</summary>
    public string PathOf(string devicePath) => Path.Combine(Root, devicePath.Trim('"').TrimStart('/'));

    /// <summary>Stops serving and deletes the served copy.</summary>
    public void Dispose()
    {
        listener.Stop();
        Directory.Delete(Root, recursive: true);
    }

    private async Task AcceptAsync()
    {
        while (true)
        {
            TcpClient client;
            try { client = await listener.AcceptTcpClientAsync(); }
            catch (Exception) { return; }
            client.NoDelay = true;
            _ = ServeAsync(client);
        }
    }

    private async Task ServeAsync(TcpClient client)
    {
        var session = new SshServerSession(SshSessionConfiguration.Default, new("DeviceStandIn"))
        {
            Credentials = credentials,
        };
        session.Authenticating += (_, e) =>
        {
            if (e.AuthenticationType == SshAuthenticationType.ClientPassword
                && e.Username == "root" && e.Password == password)
                e.AuthenticationTask = Task.FromResult<ClaimsPrincipal?>(new ClaimsPrincipal());
        };
        session.ChannelOpening += (_, e) =>
        {
            var stream = new SshStream(e.Channel);
            e.Channel.Request += (_, request) =>
            {
                if (request.RequestType != "exec") return;
                var command = request.Request.ConvertTo<CommandRequestMessage>().Command;
                request.IsAuthorized = true;
                request.ResponseContinuation = response =>
                {
                    _ = Task.Run(() => ExecuteAsync(stream, command));
                    return Task.CompletedTask;
                };
            };
        };
        session.Closed += (_, _) => client.Dispose();
        try { await session.ConnectAsync(client.GetStream()); }
        catch (Exception) { client.Dispose(); }
    }

    private async Task ExecuteAsync(SshStream stream, string command)
    {
        uint status = 0;
        try
        {
            Match match;
            if (command == "hostname")
                await WriteAsync(stream, File.ReadAllText(PathOf("/etc/hostname")));
            else if ((match = Regex.Match(command, "^cat (.+)$")).Success)
                await stream.WriteAsync(File.ReadAllBytes(PathOf(match.Groups[1].Value)));
            else if ((match = Regex.Match(command, "^md5sum (.+)$")).Success)
                await WriteAsync(stream, Convert.ToHexStringLower(MD5.HashData(File.ReadAllBytes(
                    PathOf(match.Groups[1].Value)))) + "  " + match.Groups[1].Value + "\n");
            else if ((match = Regex.Match(command, "^scp -t (?:-d )?(.+)$")).Success)
                await ReceiveFileAsync(stream, match.Groups[1].Value);
            else if ((match = Regex.Match(command, "^scp -f (.+)$")).Success)
                await SendFileAsync(stream, match.Groups[1].Value);
            else if (command == "cd /etc && wfb_keygen")
                foreach (var key in new[] { "/etc/drone.key", "/etc/gs.key" })
                    File.WriteAllBytes(PathOf(key), RandomNumberGenerator.GetBytes(64));
            else
                lock (listener)
                    File.AppendAllText(Path.Combine(Root, "commands.log"), command + "\n");
        }
        catch (Exception)
        {
            status = 1;
        }
        await stream.Channel.SendAsync(SshBuffer.Empty, CancellationToken.None);
        await stream.Channel.CloseAsync(status);
    }

    // scp sink: the client sends "C<mode> <length> <name>", the bytes and a zero byte, each acknowledged.
    private async Task ReceiveFileAsync(SshStream stream, string folder)
    {
        await stream.WriteAsync(new byte[1]);
        var header = (await ReadLineAsync(stream)).Split(' ', 3);
        var data = new byte[long.Parse(header[1])];
        await stream.WriteAsync(new byte[1]);
        await stream.ReadExactlyAsync(data);
        await stream.ReadExactlyAsync(new byte[1]);
        var target = Path.Combine(PathOf(folder), header[2]);
        Directory.CreateDirectory(Path.GetDirectoryName(target)!);
        File.WriteAllBytes(target, data);
        await stream.WriteAsync(new byte[1]);
    }

    // scp source: after the client's zero byte, send "C0644 <length> <name>", then the bytes and a zero byte.
    private async Task SendFileAsync(SshStream stream, string path)
    {
        await stream.ReadExactlyAsync(new byte[1]);
        var data = File.ReadAllBytes(PathOf(path));
        await WriteAsync(stream, $"C0644 {data.Length} {Path.GetFileName(path.Trim('"'))}\n");
        await stream.ReadExactlyAsync(new byte[1]);
        await stream.WriteAsync(data.Append((byte)0).ToArray());
        await stream.ReadExactlyAsync(new byte[1]);
    }

    private static Task WriteAsync(Stream stream, string text) => stream.WriteAsync(Encoding.UTF8.GetBytes(text)).AsTask();

    private static async Task<string> ReadLineAsync(Stream stream)
    {
        var line = new StringBuilder();
        var one = new byte[1];
        while (true)
        {
            await stream.ReadExactlyAsync(one);
            if (one[0] == '\n') return line.ToString();
            line.Append((char)one[0]);
        }
    }
}
