using Xunit;

namespace BeyondTV.Tests
{
    [Collection("site")]
    public class DefaultPageTests
    {
        readonly Site _site;
        public DefaultPageTests(Site site) { _site = site; }

        [Fact]
        public void LoginWithSecurityOffGoesHomeAndShowSqueezeNeedsAnUpgrade()
        {
            var b = new Browser(_site);
            string html = b.Get("/Login.aspx");
            Assert.EndsWith("/default.aspx", b.Url);
            Assert.Contains("Upgrade Beyond TV to enable ShowSqueeze.", html);
        }
    }
}
