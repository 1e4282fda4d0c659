using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

/// <summary>
/// Serves example/ together with the test pages in site/ through the README's start command
/// (example/serve), and stops it when the tests are done.
/// </summary>
public class Site : IDisposable {
    public const string Url = "http://127.0.0.1:8091/";
    readonly Process serve;

    public Site() {
        string root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));
        string dir = Path.Combine(Path.GetTempPath(), "xgrid-test-site");
        if (Directory.Exists(dir))
            Directory.Delete(dir, true);
        Copy(Path.Combine(root, "example"), dir);
        Copy(Path.Combine(root, "tests", "site"), dir);
        serve = Process.Start(new ProcessStartInfo(Path.Combine(root, "example", "serve"), "8091 " + dir) { UseShellExecute = false });
        for (int tries = 0; ; tries++) {
            try {
                new Browser(Url);
                return;
            }
            catch (WebException) when (tries < 120 && !serve.HasExited) {
                Thread.Sleep(1000);
            }
        }
    }

    static void Copy(string from, string to) {
        foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories)) {
            string target = Path.Combine(to, file.Substring(from.Length + 1));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(file, target, true);
        }
    }

    public void Dispose() {
        Process.Start("kill", "-TERM " + serve.Id).WaitForExit();
        serve.WaitForExit(20000);
    }
}

/// <summary>
/// What a browser does with a Web Forms page: GET it, then post it back as its __doPostBack links do,
/// with the page's hidden and text inputs and the session cookie.
/// </summary>
public class Browser {
    readonly CookieContainer cookies = new CookieContainer();
    readonly string url;

    public string Html { get; private set; }
    public HttpStatusCode Status { get; private set; }

    public Browser(string url) {
        this.url = url;
        Send(null);
    }

    /// <summary>The enabled link that shows text; a disabled one renders no __doPostBack.</summary>
    public Match Link(string text) {
        return Regex.Match(Html, "__doPostBack\\(&#39;([^&]*)&#39;,&#39;([^&]*)&#39;\\)\"[^>]*>" + Regex.Escape(text) + "</a>");
    }

    /// <summary>Clicks the link that shows text; inputs are pairs of a text box's ID and what is typed in it.</summary>
    public void Click(string text, params string[] inputs) {
        Match link = Link(text);
        Assert.True(link.Success, "no enabled link " + text);
        var form = new Dictionary<string, string>();
        foreach (Match input in Regex.Matches(Html, "<input type=\"(?:hidden|text)\" name=\"([^\"]*)\"([^>]*)>")) {
            Match value = Regex.Match(input.Groups[2].Value, "value=\"([^\"]*)\"");
            form[input.Groups[1].Value] = WebUtility.HtmlDecode(value.Groups[1].Value);
        }
        form["__EVENTTARGET"] = link.Groups[1].Value;
        form["__EVENTARGUMENT"] = link.Groups[2].Value;
        for (int i = 0; i < inputs.Length; i += 2)
            form[form.Keys.Single(name => name.EndsWith("$" + inputs[i]))] = inputs[i + 1];
        Send(string.Join("&", form.Select(field => Uri.EscapeDataString(field.Key) + "=" + Uri.EscapeDataString(field.Value))));
    }

    void Send(string form) {
        var request = (HttpWebRequest)WebRequest.Create(url);
        request.CookieContainer = cookies;
        if (form != null) {
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            using (var writer = new StreamWriter(request.GetRequestStream()))
                writer.Write(form);
        }
        HttpWebResponse response;
        try {
            response = (HttpWebResponse)request.GetResponse();
        }
        catch (WebException e) when (e.Response != null) {
            response = (HttpWebResponse)e.Response;
        }
        using (response)
        using (var reader = new StreamReader(response.GetResponseStream())) {
            Status = response.StatusCode;
            Html = reader.ReadToEnd();
        }
    }
}
