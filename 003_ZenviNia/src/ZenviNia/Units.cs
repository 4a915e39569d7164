namespace ZenviNia
{
    /// <summary>
    /// Units of a model; length factors are metres per unit.
    /// </summary>
    public class Units
    {
        public enum Length { mm, cm, ft, inch }
        public enum Area { m2 }

        public static double getLengthUnitFactor(Length unit)
        {
            switch (unit)
            {
                case Length.mm: return 0.001;
                case Length.cm: return 0.01;
                case Length.ft: return 0.3048;
                default: return 0.0254;
            }
        }
    }
}
