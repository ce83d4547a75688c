// Stands in for the usage-log server: answers the LoggerSecurity handshake, takes the zipped log uploaded under the
// file-name header and files PUT to it, storing them in a folder. Usage: UsageLogServer.exe <prefix> <folder>
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;

class Program
{
    [DllImport("LoggerSecurity.dll")]
    static extern void GetClientChallengeMessage(StringBuilder message, byte[] challenge);
    [DllImport("LoggerSecurity.dll")]
    static extern void Respond(byte tag, byte[] message, byte[] response);
    [DllImport("LoggerSecurity.dll")]
    static extern void GetServerResponseNodeName(StringBuilder name);
    [DllImport("LoggerSecurity.dll")]
    static extern void GetServerMessageNodeName(StringBuilder name);
    [DllImport("LoggerSecurity.dll")]
    static extern void GetFileNameHdr(StringBuilder name);

    // The client responses that the challenges issued so far call for (each is taken once).
    static readonly HashSet<string> Expected = new HashSet<string>();

    static void Main(string[] args)
    {
        Directory.CreateDirectory(args[1]);
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add(args[0]);
        listener.Start();
        Console.WriteLine("Usage-log server on {0}, storing in {1}", args[0], args[1]);
        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            try
            {
                Answer(context.Request, context.Response, args[1]);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                context.Response.StatusCode = 500;
            }
            context.Response.Close();
        }
    }

    static void Answer(HttpListenerRequest request, HttpListenerResponse response, string folder)
    {
        MemoryStream body = new MemoryStream();
        request.InputStream.CopyTo(body);
        byte[] bytes = body.ToArray();
        StringBuilder header = new StringBuilder(50);
        GetFileNameHdr(header);
        string fileName = request.Headers[header.ToString()];

        if (request.HttpMethod == "PUT")
        {
            File.WriteAllBytes(Path.Combine(folder, Path.GetFileName(Uri.UnescapeDataString(request.Url.AbsolutePath))), bytes);
        }
        else if (fileName == null)
        {
            Array.Resize(ref bytes, Math.Max(bytes.Length, 88));
            byte[] serverResponse = new byte[39], challenge = new byte[88], clientResponse = new byte[39];
            Respond((byte)'S', bytes, serverResponse);
            GetClientChallengeMessage(new StringBuilder(39), challenge);
            Respond((byte)'C', challenge, clientResponse);
            Expected.Add(Convert.ToBase64String(clientResponse));

            StringBuilder responseNode = new StringBuilder(50), messageNode = new StringBuilder(50);
            GetServerResponseNodeName(responseNode);
            GetServerMessageNodeName(messageNode);
            byte[] xml = Encoding.UTF8.GetBytes(string.Format("<UsageLogServer><{0}>{1}</{0}><{2}>{3}</{2}></UsageLogServer>",
                responseNode, string.Join("|", serverResponse), messageNode, string.Join("|", challenge)));
            response.ContentType = "text/xml";
            response.OutputStream.Write(xml, 0, xml.Length);
        }
        else if (bytes.Length >= 39 && Expected.Remove(Convert.ToBase64String(bytes, 0, 39)))
        {
            File.WriteAllBytes(Path.Combine(folder, Path.GetFileName(fileName)), bytes.Skip(39).ToArray());
        }
        else
        {
            response.StatusCode = 403;
        }
    }
}
