/*
 * Tests for turning section names into section property objects: plain dimension names, prefixed
 * and suffixed catalogue names, and keywords in a title that set analysis flags. Millimetre
 * figures in a name come back in metres, and area, second moments and torsion constant are checked
 * against formulas written out from the plate sizes. Flags come from sections made through the
 * model builder and initialised before they are read.
 */
using System;
using Xunit;
using ZenviNia.Structure;
using ZenviNia.Structure.Props;

namespace ZenviNia.Tests
{
    public class SectionTests
    {
        [Fact]
        public void RectangleNameGivesAreaAndSecondMomentsOfItsDimensions()
        {
            // "AxB" is a solid rectangle of width A and depth B in millimetres.
            StructRectProperties r = Assert.IsType<StructRectProperties>(StructBaseProperties.Parse("300x200"));
            // 0.3 × 0.2 = 0.06 m².
            Assert.Equal(0.3 * 0.2, r.A, 12);
            // Iyy = 0.3 × 0.2³ / 12 = 2.0e-4 m⁴, bending about the axis along the 300 width.
            Assert.Equal(0.3 * 0.2 * 0.2 * 0.2 / 12, r.Iyy, 12);
            // Izz = 0.2 × 0.3³ / 12 = 4.5e-4 m⁴.
            Assert.Equal(0.2 * 0.3 * 0.3 * 0.3 / 12, r.Izz, 12);
            // Width and depth are checked after genGeomXSect runs and come back in the same metres
            // as A.
            r.genGeomXSect(false, 1e-6);
            Assert.Equal(0.3, r.getWidth(), 9);
            Assert.Equal(0.2, r.getDepth(), 9);
        }

        [Fact]
        public void ISectionNameGivesAreaAndSecondMomentsOfItsPlates()
        {
            // depth x width x flange x web: 300 x 150, flanges 10, web 6.
            StructIProperties i = Assert.IsType<StructIProperties>(StructBaseProperties.Parse("300x150x10x6"));
            // hw = 0.3 − 2 × 0.01 = 0.28 m between the flanges.
            double h = 0.3, b = 0.15, tf = 0.01, tw = 0.006, hw = h - 2 * tf;
            // 2 × 0.15 × 0.01 + 0.28 × 0.006 = 0.00468 m².
            Assert.Equal(2 * b * tf + hw * tw, i.A, 12);
            // Full rectangle less the two voids beside the web: (0.15 × 0.027 − 0.144 × 0.021952)
            // / 12 ≈ 7.4076e-5 m⁴.
            Assert.Equal((b * h * h * h - (b - tw) * hw * hw * hw) / 12, i.Iyy, 12);
            Assert.Equal((2 * tf * b * b * b + hw * tw * tw * tw) / 12, i.Izz, 12);
            // Thin-plate sum of b t³ / 3: (3.0e-7 + 6.048e-8) / 3 ≈ 1.2016e-7 m⁴.
            Assert.Equal((2 * b * tf * tf * tf + hw * tw * tw * tw) / 3, i.It, 12);
        }

        [Fact]
        public void PrefixedSectionNamesGiveTheirDimensions()
        {
            // IPE and NPI: depth x width x flange x web.
            foreach (string name in new[] { "IPE300x150x11x7", "NPI300x150x11x7" })
            {
                StructIProperties i = Assert.IsType<StructIProperties>(StructBaseProperties.Parse(name));
                Assert.Equal(0.15, i.b, 12);
                Assert.Equal(0.011, i.tf, 12);
                Assert.Equal(0.007, i.tw, 12);
                // 2 × 0.15 × 0.011 + (0.3 − 0.022) × 0.007 = 0.0033 + 0.001946 = 0.005246 m².
                Assert.Equal(0.005246, i.A, 12);
                Assert.Equal(8.1471e-5, i.Iyy, 9);
            }
            // UC: the depth between the flanges grows by two flanges.
            StructIProperties uc = Assert.IsType<StructIProperties>(StructBaseProperties.Parse("UC200x150x10x8"));
            // The 200 is taken between the flanges, so h = 0.2 + 2 × 0.01 = 0.22 m.
            Assert.Equal(0.22, uc.h, 12);
            Assert.Equal(0.01, uc.tf, 12);
            Assert.Equal(0.008, uc.tw, 12);
            // 2 × 0.15 × 0.01 + 0.2 × 0.008 = 0.0046 m², using the 0.2 web depth.
            Assert.Equal(0.0046, uc.A, 12);
            // Hollow prefixes give the rectangle of depth x width.
            StructRectProperties rhs = Assert.IsType<StructRectProperties>(StructBaseProperties.Parse("RHS200x100x6"));
            Assert.Equal(0.2, rhs.h, 12);
            Assert.Equal(0.1, rhs.b, 12);
            StructRectProperties shs = Assert.IsType<StructRectProperties>(StructBaseProperties.Parse("SHS100x100x5"));
            Assert.Equal(0.1, shs.h, 12);
            Assert.Equal(0.1, shs.b, 12);
            // PFC: depth x width x thickness, as U.
            StructChannelProperties pfc = Assert.IsType<StructChannelProperties>(StructBaseProperties.Parse("PFC200x90x6"));
            Assert.Equal(0.2, pfc.h, 12);
            Assert.Equal(0.09, pfc.b, 12);
            Assert.Equal(0.006, pfc.tw, 12);
            Assert.Equal(0.006, pfc.tf, 12);
            // With tw = tf = 0.006: 2 × 0.09 × 0.006 + (0.2 − 0.012) × 0.006 = 0.002208 m².
            Assert.Equal(0.002208, pfc.A, 12);
            // The PFC suffix gives a channel of depth x thickness, TS260 and the numeric CHS codes a tube, in millimetres.
            StructChannelProperties suffixed = Assert.IsType<StructChannelProperties>(StructBaseProperties.Parse("100x8PFC"));
            Assert.Equal(0.1, suffixed.h, 12);
            Assert.Equal(0.008, suffixed.tw, 12);
            Assert.Equal(0.1683, Assert.IsType<StructCHSProperties>(StructBaseProperties.Parse("168.3x5TS260")).d, 12);
            Assert.Equal(0.1683, Assert.IsType<StructCHSProperties>(StructBaseProperties.Parse("000168.3/5")).d, 12);
            // ASTM A500 grade B: the dimensions follow the ten-letter prefix.
            Assert.Equal(0.2, Assert.IsType<StructRHSProperties>(StructBaseProperties.Parse("ASTMA500-B200x100x8x8")).h, 12);
        }

        [Fact]
        public void TitleKeywordsSetExtensionsAndChordRatio()
        {
            StructureModelBuilder builder = new StructureAnalysisModel(0.001).AnalysisModel;
            // Each title makes or fetches its section from one builder and initialises it before
            // the flags are read.
            AnalysisResult Flags(string title)
            {
                StructPropSec section = builder.GetOrAddSection(title, null, null, Guid.Empty);
                section.initSection(false);
                return section.AnalysisFlags;
            }
            // Names without keywords, including ones with decimal plates or a D prefix, give no
            // start extension.
            Assert.Equal(0, Flags("400x250").StartExtension);
            Assert.Equal(0, Flags("300x150x10.7x7.1").StartExtension);
            Assert.Equal(0, Flags("D168").StartExtension);
            Assert.Equal(0.4, Flags("300x200 START0.4").StartExtension, 12);
            // RELATIVE sets the start extension with its sign flipped: 0.5 gives −0.5.
            Assert.Equal(-0.5, Flags("300x200 RELATIVE0.5").StartExtension, 12);
            // RELABOVE acts on the end extension, again negated.
            Assert.Equal(-0.3, Flags("300x200 RELABOVE0.3").EndExtension, 12);
            Assert.Equal(0.8, Flags("300x200 CHORDRATIO0.8").ChordRatio, 12);
            // TAPER sets the end extension with the value as written.
            Assert.Equal(0.2, Flags("300x200 TAPER0.2").EndExtension, 12);
        }
    }
}
