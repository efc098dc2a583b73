/*
 * Downloads a flight plan in two requests. The first is an XML lookup by user id or username, from
 * which userid, a directory and the link of the file entry named FS2020 are taken. The second is a
 * GET of directory plus link, whose text is returned. GetFlightplan tries the id URL first and the
 * username URL with the same value second. Any error yields an empty string.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml.Linq;

namespace BelriVik
{
    public static class Simbrief
    {
        public static string BaseURL = "https://www.simbrief.com/";
        /// <summary>
        /// Built from BaseURL on each use, so changing BaseURL redirects later calls.
        /// </summary>
        private static string UrlAlias => BaseURL + "api/xml.fetcher.php?username=";
        public static string Id = "";
        public static string Username = "";
        private static string UrlId => BaseURL + "api/xml.fetcher.php?userid=";

        /// <summary>
        /// Flugplan wird geladen, die Simbrief ID wird gesetzt.
        /// </summary>
        /// <param name="url"></param>
        private static string getFlightplan(string url)
        {
            try
            {
                string responseData = "";

                // Erstellen der WebRequest
                WebRequest request = WebRequest.Create(url);
                request.Method = "GET"; // Alternativ "POST", falls benötigt
                // The 5000 ms limit applies to each request separately, and GetFlightplan can make
                // up to four requests.
                request.Timeout = 5000; // Timeout nach 5 Sekunden

                // Antwort holen
                using (WebResponse response = request.GetResponse())
                using (Stream stream = response.GetResponseStream())
                using (StreamReader reader = new StreamReader(stream))
                {
                    responseData = reader.ReadToEnd();
                }

                if (string.IsNullOrWhiteSpace(responseData))
                {
                    return "";
                }

                // A response that is not XML throws here, and the call returns "".
                XDocument doc = XDocument.Parse(responseData);
                // Id is updated as soon as the XML parses, even if the file download later fails.
                Id = doc.Descendants("userid").FirstOrDefault()?.Value ?? "";
                string directory = doc.Descendants("directory").FirstOrDefault()?.Value ?? "";
                string link = "";

                var xElements = doc.Descendants("file");
                foreach (var el in xElements)
                {
                    // Without a break, the last FS2020 entry wins.
                    if (el.Element("name")?.Value == "FS2020")
                    {
                        link = el.Element("link")?.Value ?? "";
                    }

                }


                // When link or directory is missing, the XML text itself is returned, so
                // GetFlightplan then does not try the username URL.
                if (!string.IsNullOrWhiteSpace(link) && !string.IsNullOrWhiteSpace(directory))
                {
                    // Plain concatenation: directory "d/" and link "p.pln" give "d/p.pln", so the
                    // separator must come from the XML.
                    directory += link;

                    // Erstellen der WebRequest
                    request = WebRequest.Create(directory);
                    request.Method = "GET"; // Alternativ "POST", falls benötigt
                    request.Timeout = 5000; // Timeout nach 5 Sekunden

                    // Antwort holen
                    using (WebResponse response = request.GetResponse())
                    using (Stream stream = response.GetResponseStream())
                    using (StreamReader reader = new StreamReader(stream))
                    {
                        responseData = reader.ReadToEnd();
                    }

                }
                return responseData;
            }
            catch (Exception)
            {
                return "";
            }
        }

        public static string GetFlightplan(string Id)
        {
            // This Id parameter hides the static field, and its value goes into the URL as is,
            // without encoding.
            string data = getFlightplan(UrlId + Id);
            if (string.IsNullOrWhiteSpace(data))
            {
                data = getFlightplan(UrlAlias + Id);
            }
            return data;
        }

    }
}
