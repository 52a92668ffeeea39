using System.Collections.Generic;
using System.Linq;

namespace DBShardTools.Core {
    /// <summary>
    /// The base implemetation of <see cref="INameStrategy"/>
    /// </summary>
    public class NameStrategy : INameStrategy {
        private readonly int _startIndex;
        private readonly int _endIndex;
        private readonly int _toBase;
        private readonly int _totalWidth;

        /// <summary>
        /// Initializes a new instance of the <see cref="NameStrategy"/> class.
        /// </summary>
        /// <param name="startIndex">The start index.</param>
        /// <param name="endIndex">The end index.</param>
        /// <param name="toBase">To base.</param>
        /// <param name="totalWidth">Width of the total.</param>
        public NameStrategy(int startIndex, int endIndex, int toBase, int totalWidth) {
            _startIndex = startIndex;
            _endIndex = endIndex;
            _toBase = toBase;
            _totalWidth = totalWidth;
        }

        /// <summary>
        /// Get all numbers of table partition
        /// </summary>
        /// <returns></returns>
        public string[] GetTableNumbers() {
            List<string> tables = new List<string>();

            // Both ends are included, so a start greater than the end gives an empty array.
            for (int i = _startIndex; i <= _endIndex; i++) {
                // Writes each index in base _toBase and left-pads it with zeros to _totalWidth.
                // For example, 0 to 17 in base 16, width 2, gives "00" to "0f", then "10" and
                // "11". Convert.ToString throws for any base other than 2, 8, 10 or 16. Longer
                // numbers are not cut to the width.
                tables.Add(System.Convert.ToString(i, _toBase).PadLeft(_totalWidth, '0'));
            }

            return tables.ToArray();
        }
    }
}
