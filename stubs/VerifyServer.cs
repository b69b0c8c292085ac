// Stand-in for the game's receipt-verification server: answers POST /inapp/index.php/api/inapp/verify on 127.0.0.1.
// Status "001" only when hash is the MD5 of the unescaped signed_data and the billing stand-in sold the order in it, else "002".
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;

public class VerifyServer
{
    // Starts the server on a free port of 127.0.0.1 and returns its verify address.
    public static string start()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        string root = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
        probe.Stop();
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add(root);
        listener.Start();
        Thread thread = new Thread(() =>
        {
            while (true)
            {
                answer(listener.GetContext());
            }
        });
        thread.IsBackground = true;
        thread.Start();
        return root + "inapp/index.php/api/inapp/verify";
    }

    static void answer(HttpListenerContext context)
    {
        HttpListenerResponse response = context.Response;
        if (context.Request.HttpMethod != "POST" || context.Request.Url.AbsolutePath != "/inapp/index.php/api/inapp/verify")
        {
            response.StatusCode = 404;
            response.Close();
            return;
        }
        string status = "002";
        try
        {
            JsonElement body = JsonDocument.Parse(new StreamReader(context.Request.InputStream).ReadToEnd()).RootElement;
            string signedData = WebUtility.UrlDecode(body.GetProperty("signed_data").GetString());
            string hash = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(signedData)));
            string orderId = JsonDocument.Parse(signedData).RootElement.GetProperty("orderId").GetString();
            if (hash.Equals(body.GetProperty("hash").GetString(), StringComparison.OrdinalIgnoreCase) && GoogleIAB.sold(orderId))
            {
                status = "001";
            }
        }
        catch (Exception)
        {
            // Not a receipt: status stays "002".
        }
        byte[] answerBytes = Encoding.UTF8.GetBytes("{\"status_code\":\"" + status + "\"}");
        response.ContentType = "application/json";
        response.OutputStream.Write(answerBytes, 0, answerBytes.Length);
        response.Close();
    }
}
