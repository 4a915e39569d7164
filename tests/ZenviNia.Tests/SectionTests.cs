using Xunit;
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
            Assert.Equal(0.3 * 0.2, r.A, 12);
            Assert.Equal(0.3 * 0.2 * 0.2 * 0.2 / 12, r.Iyy, 12);
            Assert.Equal(0.2 * 0.3 * 0.3 * 0.3 / 12, r.Izz, 12);
            r.genGeomXSect(false, 1e-6);
            Assert.Equal(0.3, r.getWidth(), 9);
            Assert.Equal(0.2, r.getDepth(), 9);
        }

        [Fact]
        public void ISectionNameGivesAreaAndSecondMomentsOfItsPlates()
        {
            // depth x width x flange x web: 300 x 150, flanges 10, web 6.
            StructIProperties i = Assert.IsType<StructIProperties>(StructBaseProperties.Parse("300x150x10x6"));
            double h = 0.3, b = 0.15, tf = 0.01, tw = 0.006, hw = h - 2 * tf;
            Assert.Equal(2 * b * tf + hw * tw, i.A, 12);
            Assert.Equal((b * h * h * h - (b - tw) * hw * hw * hw) / 12, i.Iyy, 12);
            Assert.Equal((2 * tf * b * b * b + hw * tw * tw * tw) / 12, i.Izz, 12);
            Assert.Equal((2 * b * tf * tf * tf + hw * tw * tw * tw) / 3, i.It, 12);
        }
    }
}
