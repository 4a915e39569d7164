/*
 * Checks core building blocks through small asserted examples: how StructureArray places objects
 * by their index and reuses cleared slots, that document options survive their XML string, how
 * record lines split into fields and how one field yields keyword, version, tag and options, and
 * that a licence check against a server that refuses every request ends Invalid. The licence test
 * binds a real loopback port and swaps the thread's synchronization context, so its steps must run
 * in order, and the context is put back in a finally block.
 */
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;
using ZenviNia;
using ZenviNia.Structure;

namespace ZenviNia.Tests
{
    public class CoreFoundationTests
    {
        [Fact]
        public void StructureArrayNumbersSlotsFromOneAndFindsTheNextFreeId()
        {
            // Objects land in the slot their Index names, so adding 1 and 3 leaves slots 0 and 2
            // empty; NextFreeId(n) gives the first free id at or above n, e.g. 2 for 1 (slot 1
            // taken, 2 empty) and 4 for 3 (past the end).
            StructureArray<StructObj> array = new StructureArray<StructObj>(null, 0);
            array.Add(new StructObj(1, "a"));
            array.Add(new StructObj(3, "c"));
            Assert.Null(array[0]);
            Assert.Null(array[2]);
            Assert.Equal("c", array[3].Name);
            Assert.Equal(3, array.Last);
            Assert.Equal(2, array.NextFreeId(1));
            Assert.Equal(4, array.NextFreeId(3));
            // An object added without an index is numbered with the first free slot, here 2, the
            // gap between 1 and 3.
            StructObj unnumbered = new StructObj();
            array.Add(unnumbered);
            Assert.Equal(2, unnumbered.Index);
            // A cleared slot reads as null and is free again until its flag is set back.
            Assert.NotNull(array.SetFlag(3, false));
            Assert.Null(array[3]);
            // With slot 3 cleared the highest live slot is 2, and NextFreeId(3) now gives 3 itself
            // because that slot counts as free.
            Assert.Equal(2, array.Last);
            Assert.Equal(3, array.NextFreeId(3));
            array.SetFlag(3, true);
            Assert.Equal("c", array[3].Name);
        }

        [Fact]
        public void DocumentOptionsSurviveTheirXmlString()
        {
            // ShowNodes is set to false, the opposite of what an empty string yields, so a read
            // that fell back to defaults would fail.
            StructDocOptions options = new StructDocOptions() { agj = 0.25, ahk = 7, ShowNodes = false, PlanarizeAxis = "X" };
            StructDocOptions read = new StructDocOptions(options.getXMLString());
            Assert.Equal(0.25, read.agj);
            Assert.Equal(7, read.ahk);
            Assert.False(read.ShowNodes);
            Assert.Equal("X", read.PlanarizeAxis);
            Assert.True(new StructDocOptions("").ShowNodes);
        }

        [Fact]
        public void FieldParserReadsKeywordVersionTagAndOptions()
        {
            // Fields split on tabs, or on commas with the following spaces dropped; a blank line
            // yields null rather than an empty array.
            Assert.Equal(new[] { "NODE", "4", "1.5", "0", "2" }, StructObj.getFields("NODE\t4\t1.5\t0\t2"));
            Assert.Equal(new[] { "NODE", "4", "1.5" }, StructObj.getFields("NODE, 4, 1.5"));
            Assert.Null(StructObj.getFields("  "));
            // The keyword ends at the dot, the number after it is the version, the braces hold the
            // tag, and the space-separated words after that are options.
            string field = "LOAD_GRAVITY.3:{12} IP=TOP NOCAP";
            int version = 0;
            Assert.Equal("LOAD_GRAVITY", FieldParser.GetKeyword(field, ref version));
            Assert.Equal(3, version);
            Assert.Equal("12", FieldParser.GetTag(field));
            Assert.Equal(12, FieldParser.getLinkedID(field));
            // A field with no braced tag gives 0 as its linked id.
            Assert.Equal(0, FieldParser.getLinkedID("APPLIED-TEMPER"));
            string options = FieldParser.GetOptions(field);
            // Option names match regardless of case; a bare word reads as an empty string and an
            // absent one as null, so a caller can tell present-without-value from missing.
            Assert.Equal("TOP", FieldParser.GetOptionValue(options, "ip"));
            Assert.Equal("", FieldParser.GetOptionValue(options, "NOCAP"));
            Assert.Null(FieldParser.GetOptionValue(options, "MESH"));
            // Setting an option rewrites it at the end of the list, so "IP=TOP NOCAP" becomes
            // "NOCAP IP=BOTTOM".
            Assert.Equal("NOCAP IP=BOTTOM", FieldParser.SetOptionValue(options, "IP", "BOTTOM"));
            int id = 5;
            // A failed parse leaves the ref value at 5.
            Assert.False(FieldParser.parseIntOld("x", ref id));
            Assert.Equal(5, id);
        }

        [Fact]
        public void LicenceIsNotValidWhenTheServerRefuses()
        {
            // Binding port 0 lets the OS pick a free port; it is released at once so the refusing
            // server can take it.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string address = "http://127.0.0.1:" + port + "/ServiceGGServer";
            using (LicenceServer.RefusingLicenceServer server = new LicenceServer.RefusingLicenceServer(address))
            {
                server.Start();
                AppConfig.mSettings.LicenseServerAddress = address;
                string message = "";
                // A dialog leaves a context that nothing pumps on the thread. The HTTP client copies the thread's
                // context for its continuations, and a reply posted to this one would wait until the timeout, so the
                // request must be made without it; it is there again after.
                UnpumpedContext unpumped = new UnpumpedContext();
                SynchronizationContext.SetSynchronizationContext(unpumped);
                try
                {
                    Assert.Equal(LicenseManager.LicenseStatus.Invalid, LicenseManager.ValidateLicenseWithRetry(ref message));
                    // The check must hand the thread back with the same context it found.
                    Assert.Same(unpumped, SynchronizationContext.Current);
                }
                finally { SynchronizationContext.SetSynchronizationContext(null); }
                // Taken counts both CreateCopy and Post, so 0 shows the request neither captured
                // nor posted to the unpumped context.
                Assert.Equal(0, unpumped.Taken);
                Assert.True(server.RequestCount > 0);
                Assert.Contains("refused", message);
                // CheckLicense against the same refusing server must not report Valid either.
                Assert.NotEqual(LicenseManager.LicenseStatus.Valid, LicenseManager.CheckLicense());
            }
        }

        /// <summary>
        /// A context that only records use: copying returns itself and posting just counts, so any
        /// continuation sent here would never run.
        /// </summary>
        class UnpumpedContext : SynchronizationContext
        {
            internal int Taken;
            public override SynchronizationContext CreateCopy() { Taken++; return this; }
            public override void Post(SendOrPostCallback d, object state) { Taken++; }
        }
    }
}
