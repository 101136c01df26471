// Stand-in for the douban book API (GET /book/subjects), which can't be had here. It answers with an
// Atom feed built from its own small catalogue (catalogue.xml, made up for it): the books whose tags
// hold `tag`, from the `start-index`-th (1-based), at most `max-results`.
using System;
using System.Linq;
using System.Xml.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace Douban
{
    public static class DoubanServer
    {
        private static readonly XNamespace Atom = "http://www.w3.org/2005/Atom";

        /// <summary>Starts the service on 127.0.0.1 at a free port and gives its address.</summary>
        public static string Start()
        {
            WebApplicationBuilder builder = WebApplication.CreateSlimBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls("http://127.0.0.1:0");
            WebApplication app = builder.Build();
            XElement catalogue = XElement.Load(typeof(DoubanServer).Assembly.GetManifestResourceStream("catalogue.xml"));
            app.MapGet("/book/subjects", (HttpRequest request) => Results.Text(Subjects(catalogue, request).ToString(), "application/atom+xml; charset=utf-8"));
            app.StartAsync().Wait();
            return app.Urls.First();
        }

        private static XElement Subjects(XElement catalogue, HttpRequest request)
        {
            string tag = request.Query["tag"];
            int start = int.TryParse(request.Query["start-index"], out int s) ? s : 1;
            int max = int.TryParse(request.Query["max-results"], out int m) ? m : 10;
            return new XElement(Atom + "feed",
                new XElement(Atom + "title", "books tagged " + tag),
                catalogue.Elements("book")
                    .Where(b => ((string)b.Attribute("tags")).Split(',').Contains(tag))
                    .Skip(Math.Max(start, 1) - 1).Take(max)
                    .Select(b => Entry(b, "http://" + request.Host + "/")));
        }

        // Links self, alternate and image, in that order, on the host that was asked.
        private static XElement Entry(XElement book, string site)
        {
            string id = (string)book.Attribute("id");
            return new XElement(Atom + "entry",
                new XElement(Atom + "id", site + "book/subject/" + id),
                new XElement(Atom + "title", (string)book.Attribute("title")),
                new XElement(Atom + "author", new XElement(Atom + "name", (string)book.Attribute("author"))),
                Link("self", site + "book/subject/" + id),
                Link("alternate", site + "subject/" + id + "/"),
                Link("image", site + "pic/" + id + ".jpg"));
        }

        private static XElement Link(string rel, string href)
        {
            return new XElement(Atom + "link", new XAttribute("rel", rel), new XAttribute("href", href));
        }
    }
}
