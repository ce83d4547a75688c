// Stand-in for the Elnerex transformation service (a renderer), on 127.0.0.1: it takes the POSTed map XML and answers
// with a small PDF (or SWF for the SWF target) made from the map's topic texts and hyperlinks. It refuses (403) a
// request whose client-restriction header lacks the value of its key in clientRestrictions.config.
// Usage: TransformationService.exe PORT CLIENTRESTRICTIONS.CONFIG KEY
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;

class Program
{
    const string Ap = "http://schemas.elnerex.com/MindManager/Application/2003";

    static void Main(string[] args)
    {
        XmlDocument config = new XmlDocument();
        config.Load(args[1]);
        string header = Setting(config, "HttpHeaderName"), value = Setting(config, args[2]);
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + args[0] + "/");
        listener.Start();
        Console.WriteLine("Transformation service on http://127.0.0.1:" + args[0] + "/");
        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            byte[] answer = new byte[0];
            try
            {
                if (context.Request.Headers[header] != value)
                {
                    context.Response.StatusCode = 403;
                }
                else
                {
                    XmlDocument map = new XmlDocument();
                    map.Load(context.Request.InputStream);
                    List<string> lines = new List<string>();
                    foreach (XmlElement topic in map.GetElementsByTagName("Topic", Ap))
                    {
                        XmlElement text = topic["Text", Ap], link = topic["Hyperlink", Ap];
                        lines.Add((text == null ? "" : text.GetAttribute("PlainText")) + (link == null ? "" : " <" + link.GetAttribute("Url") + ">"));
                    }
                    answer = (context.Request.QueryString["targetFormat"] ?? "").EndsWith("Swf") ? Swf(lines) : Pdf(lines);
                }
            }
            catch (XmlException)
            {
                context.Response.StatusCode = 400;
            }
            context.Response.OutputStream.Write(answer, 0, answer.Length);
            context.Response.Close();
        }
    }

    static string Setting(XmlDocument config, string key)
    {
        return config.SelectSingleNode("/*/add[@key='" + key + "']/@value").Value;
    }

    static byte[] Pdf(List<string> lines)
    {
        StringBuilder text = new StringBuilder("BT /F1 12 Tf 72 780 Td 16 TL");
        foreach (string line in lines)
        {
            text.Append(" (" + line.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)") + ") '");
        }
        string[] objects = {
            "<< /Type /Catalog /Pages 2 0 R >>",
            "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
            "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 612 792] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
            "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>",
            "<< /Length " + (text.Length + 3) + " >>\nstream\n" + text + " ET\nendstream" };
        StringBuilder pdf = new StringBuilder("%PDF-1.4\n"), xref = new StringBuilder("xref\n0 6\n0000000000 65535 f \n");
        for (int i = 0; i < objects.Length; i++)
        {
            xref.Append(pdf.Length.ToString("D10") + " 00000 n \n");
            pdf.Append((i + 1) + " 0 obj\n" + objects[i] + "\nendobj\n");
        }
        int start = pdf.Length;
        pdf.Append(xref + "trailer\n<< /Size 6 /Root 1 0 R >>\nstartxref\n" + start + "\n%%EOF\n");
        return Encoding.GetEncoding(28591).GetBytes(pdf.ToString());
    }

    static byte[] Swf(List<string> lines)
    {
        byte[] metadata = Encoding.UTF8.GetBytes(string.Join("\n", lines) + "\0");
        MemoryStream swf = new MemoryStream();
        BinaryWriter writer = new BinaryWriter(swf);
        writer.Write(Encoding.ASCII.GetBytes("FWS"));
        writer.Write((byte)10);
        writer.Write(0);                                       // file length, written below
        writer.Write((byte)0);                                  // frame size: an empty rectangle
        writer.Write((ushort)(24 << 8));                       // 24 frames a second
        writer.Write((ushort)1);                               // one frame
        writer.Write((ushort)(69 << 6 | 4));                   // FileAttributes: has metadata
        writer.Write(0x10);
        writer.Write((ushort)(77 << 6 | 0x3f));                // Metadata: the topic texts
        writer.Write(metadata.Length);
        writer.Write(metadata);
        writer.Write((ushort)(1 << 6));                        // ShowFrame
        writer.Write((ushort)0);                               // End
        swf.Position = 4;
        writer.Write((int)swf.Length);
        return swf.ToArray();
    }
}
