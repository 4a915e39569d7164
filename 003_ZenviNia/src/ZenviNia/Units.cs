namespace ZenviNia
{
    /// <summary>
    /// Units of a model; length factors are units per metre.
    /// </summary>
    public class Units
    {
        public enum Length { mm, cm, ft, inch }
        public enum Area { m2 }

        public static double getLengthUnitFactor(Length unit)
        {
            switch (unit)
            {
                case Length.mm: return 1000;
                case Length.cm: return 100;
                case Length.ft: return 1 / 0.3048;
                default: return 1 / 0.0254;
            }
        }
    }
}
