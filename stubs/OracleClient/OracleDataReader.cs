// Stand-in for the Oracle client: the rows of a query, read in full when the command ran, so that
// another command may run on the same connection while this reader is open.
using System.Collections.Generic;

namespace System.Data.OracleClient
{
    public class OracleDataReader : IDisposable
    {
        private readonly List<object[]> filas;
        private int actual = -1;

        internal OracleDataReader(List<object[]> filas)
        {
            this.filas = filas;
        }

        public bool Read()
        {
            actual++;
            return actual < filas.Count;
        }

        public object GetOracleValue(int i)
        {
            return filas[actual][i];
        }

        public void Dispose()
        {
        }
    }
}
