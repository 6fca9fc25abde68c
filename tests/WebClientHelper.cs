using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

namespace MaxBlox.Tests
{
    /// <summary>
    /// A browser for the page tests: one session (cookies) against the running site (start.sh; port from
    /// MAXBLOX_PORT, else 8080). Get opens a page, PostBack posts its form back as the browser would (every hidden
    /// field, text box, text area, selected option and ticked box that is not disabled, then the fields given),
    /// both following redirects; Url and Html are the page reached.
    /// </summary>
    public class WebClientHelper
    {
        public static readonly string BaseUrl = "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("MAXBLOX_PORT") ?? "8080") + "/";

        /// <summary>
        /// Each helper has its own container, so each instance is a separate session.
        /// </summary>
        private readonly CookieContainer cookies = new CookieContainer();

        public string Url { get; private set; }
        public string Html { get; private set; }

        public string Get(string path)
        {
            return Send(new Uri(new Uri(BaseUrl), path), null);
        }

        /// <summary>Logs in on Login.aspx; the page reached is the first grid of the user's menu.</summary>
        public string Login(string userId, string password)
        {
            Get("Login.aspx");
            return PostBack("", "txtUserId", userId, "txtPassword", password, "btnLogin", "Login");
        }

        /// <summary>Posts the page's form back with __EVENTTARGET = eventTarget and the name/value pairs given (a null value: left out).</summary>
        public string PostBack(string eventTarget, params string[] nameValues)
        {
            Dictionary<string, string> fields = FormFields();
            fields["__EVENTTARGET"] = eventTarget;
            fields["__EVENTARGUMENT"] = "";
            // A trailing name with no value after it is ignored.
            for (int i = 0; i + 1 < nameValues.Length; i += 2)
                if (nameValues[i + 1] == null)
                    fields.Remove(nameValues[i]); // not posted, as an unticked box
                else
                    fields[nameValues[i]] = nameValues[i + 1];
            StringBuilder body = new StringBuilder();
            foreach (KeyValuePair<string, string> f in fields)
                body.Append(body.Length > 0 ? "&" : "").Append(HttpUtility.UrlEncode(f.Key)).Append('=').Append(HttpUtility.UrlEncode(f.Value));
            // The action is HTML-decoded and resolved against the current page. With no action,
            // the form posts back to Url itself.
            Match action = Regex.Match(Html, "<form[^>]*\\saction=\"([^\"]*)\"", RegexOptions.IgnoreCase);
            return Send(action.Success ? new Uri(new Uri(Url), HttpUtility.HtmlDecode(action.Groups[1].Value)) : new Uri(Url), body.ToString());
        }

        /// <summary>The values the page's form would post, by control name.</summary>
        public Dictionary<string, string> FormFields()
        {
            return Values(false);
        }

        /// <summary>The value the control named shows (disabled or not), null when there is no such control.</summary>
        public string Value(string name)
        {
            string value;
            return Values(true).TryGetValue(name, out value) ? value : null;
        }

        /// <summary>The option values of the list named.</summary>
        public List<string> Options(string name)
        {
            List<string> values = new List<string>();
            Match m = Regex.Match(Html, "<select\\b[^>]*\\sname=[\"']" + Regex.Escape(name) + "[\"'][^>]*>(.*?)</select>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            // A list that is not found yields an empty list. An option without a value attribute
            // throws KeyNotFoundException.
            foreach (Match o in Regex.Matches(m.Groups[1].Value, "<option\\b([^>]*)>", RegexOptions.IgnoreCase))
                values.Add(Attributes(o.Groups[1].Value)["value"]);
            return values;
        }

        private Dictionary<string, string> Values(bool withDisabled)
        {
            Dictionary<string, string> fields = new Dictionary<string, string>();
            foreach (Match m in Regex.Matches(Html, "<(input|select|textarea)\\b([^>]*)>", RegexOptions.IgnoreCase))
            {
                Dictionary<string, string> a = Attributes(m.Groups[2].Value);
                string type = a.ContainsKey("type") ? a["type"].ToLower() : "text";
                // Buttons are never posted from the page. The one that was clicked must be passed
                // in, as Login does with btnLogin.
                if (!a.ContainsKey("name") || (a.ContainsKey("disabled") && !withDisabled) || type == "submit" || type == "button" || type == "image" || type == "reset")
                    continue;
                string tag = m.Groups[1].Value.ToLower();
                if (tag == "select")
                {
                    // Only the text up to the first </select> after the tag is searched. A list
                    // with no closing tag makes the length negative, and Substring throws.
                    string options = Html.Substring(m.Index + m.Length, Html.IndexOf("</select>", m.Index, StringComparison.OrdinalIgnoreCase) - m.Index - m.Length);
                    string value = null;
                    foreach (Match o in Regex.Matches(options, "<option\\b([^>]*)>", RegexOptions.IgnoreCase))
                    {
                        Dictionary<string, string> oa = Attributes(o.Groups[1].Value);
                        // With no option selected the first option wins, as in a browser. A list
                        // with no options is not posted. An option with no value attribute posts
                        // "".
                        if (value == null || oa.ContainsKey("selected"))
                            value = oa.ContainsKey("value") ? oa["value"] : "";
                        if (oa.ContainsKey("selected"))
                            break;
                    }
                    if (value != null)
                        fields[a["name"]] = value;
                }
                else if (tag == "textarea")
                {
                    string text = Html.Substring(m.Index + m.Length, Html.IndexOf("</textarea>", m.Index, StringComparison.OrdinalIgnoreCase) - m.Index - m.Length);
                    // the browser drops the line break that opens the text
                    fields[a["name"]] = HttpUtility.HtmlDecode(text.StartsWith("\r\n") ? text.Substring(2) : text.StartsWith("\n") ? text.Substring(1) : text);
                }
                else if ((type != "checkbox" && type != "radio") || a.ContainsKey("checked"))
                    fields[a["name"]] = a.ContainsKey("value") ? a["value"] : (type == "checkbox" ? "on" : "");
            }
            return fields;
        }

        /// <summary>The ids (else names) of the page's inputs, lists and text areas that are not hidden and not disabled.</summary>
        public List<string> EnabledControls()
        {
            List<string> enabled = new List<string>();
            foreach (Match m in Regex.Matches(Html, "<(input|select|textarea)\\b([^>]*)>", RegexOptions.IgnoreCase))
            {
                Dictionary<string, string> a = Attributes(m.Groups[2].Value);
                // When a control has neither id nor name, its whole tag text is listed.
                if (!a.ContainsKey("disabled") && !(a.ContainsKey("type") && a["type"].ToLower() == "hidden"))
                    enabled.Add(a.ContainsKey("id") ? a["id"] : a.ContainsKey("name") ? a["name"] : m.Value);
            }
            return enabled;
        }

        private static Dictionary<string, string> Attributes(string text)
        {
            Dictionary<string, string> a = new Dictionary<string, string>();
            foreach (Match m in Regex.Matches(text, "([\\w:-]+)(?:\\s*=\\s*(?:\"([^\"]*)\"|'([^']*)'|([^\\s>]+)))?"))
            {
                string name = m.Groups[1].Value.ToLower();
                // Names are lower-cased and the first occurrence wins. A bare attribute such as
                // disabled maps to "", so ContainsKey still finds it.
                if (!a.ContainsKey(name))
                    a[name] = HttpUtility.HtmlDecode(m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Success ? m.Groups[3].Value : m.Groups[4].Value);
            }
            return a;
        }

        private string Send(Uri uri, string body)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
            request.CookieContainer = cookies;
            request.Timeout = 120000;
            if (body != null)
            {
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                using (Stream s = request.GetRequestStream())
                    s.Write(bytes, 0, bytes.Length);
            }
            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException e)
            {
                // An error status that has a body, such as 500, is read as a page. Without a
                // response, as on a refused connection or a timeout, the exception is rethrown.
                if (e.Response == null)
                    throw;
                response = (HttpWebResponse)e.Response;
            }
            using (response)
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                // ResponseUri is the address after any redirects, so Url is the page finally
                // reached.
                Url = response.ResponseUri.ToString();
                Html = reader.ReadToEnd();
            }
            return Html;
        }
    }
}
