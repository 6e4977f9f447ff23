using Xunit;

namespace DatRec.Tests
{
    public class LucrariTest
    {
        [Fact]
        public void Printer()
        {
            using (var s = new Sesiune())
            {
                Assert.Empty(s.Ruleaza("PRINTER"));
                s.PornesteImprimanta("FP-550", "000000000000", "--off");
                Assert.Equal(new[] { "ERR4001" }, s.Ruleaza("PRINTER"));
                s.OpresteImprimanta();
                Assert.Contains("ERR4001", s.Ruleaza("PRINTER"));
            }
        }
    }
}
