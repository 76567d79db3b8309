/*
 * Holds an SSH client for commands and an SCP client for file transfers. ConnectAsync opens both
 * from the same root login, and Disconnect drops them together. Every other call throws while they
 * are null. Blocking library calls run on the thread pool, and EditTextAsync chains a cat read
 * with an SCP upload.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Renci.SshNet;

namespace RalneRex.Services;

/// <summary>The one SSH session (user root) to the connected camera or Radxa, shared by the view models.</summary>
public class DeviceConnection
{
    private SshClient? ssh;
    private ScpClient? scp;

    public async Task ConnectAsync(string host, int port, string password)
    {
        // A new connect first closes any open session, so one object never holds two.
        Disconnect();
        var info = new PasswordConnectionInfo(host, port, "root", password) { Timeout = TimeSpan.FromSeconds(5) };
        ssh = new SshClient(info);
        scp = new ScpClient(info);
        try
        {
            await ssh.ConnectAsync(CancellationToken.None);
            await scp.ConnectAsync(CancellationToken.None);
        }
        catch
        {
            // If either client fails, both are dropped so no half-open pair is left, and the error
            // still reaches the caller.
            Disconnect();
            throw;
        }
    }

    public void Disconnect()
    {
        ssh?.Dispose();
        scp?.Dispose();
        ssh = null;
        scp = null;
    }

    /// <summary>Runs a command and returns its output; a non-zero exit status throws with its error.</summary>
    public Task<string> RunAsync(string command)
    {
        // The client is captured before Task.Run, so a later Disconnect does not change which
        // client the command uses.
        var client = ssh ?? throw new InvalidOperationException("No device is connected.");
        return Task.Run(() =>
        {
            using var result = client.RunCommand(command);
            // Trim drops the trailing space when the error text is empty.
            return result.ExitStatus == 0
                ? result.Result
                : throw new InvalidOperationException($"'{command}' failed (exit {result.ExitStatus}). {result.Error}".Trim());
        });
    }

    public Task<string> ReadTextAsync(string path) => RunAsync($"cat {path}");

    public Task<byte[]> DownloadAsync(string path)
    {
        var client = scp ?? throw new InvalidOperationException("No device is connected.");
        return Task.Run(() =>
        {
            using var data = new MemoryStream();
            client.Download(path, data);
            return data.ToArray();
        });
    }

    public Task UploadAsync(string path, byte[] data)
    {
        var client = scp ?? throw new InvalidOperationException("No device is connected.");
        return Task.Run(() => client.Upload(new MemoryStream(data), path));
    }

    /// <summary>Reads a text file, changes it and writes the whole file back.</summary>
    public async Task EditTextAsync(string path, Func<string, string> edit) =>
        await UploadAsync(path, Encoding.UTF8.GetBytes(edit(await ReadTextAsync(path))));
}
