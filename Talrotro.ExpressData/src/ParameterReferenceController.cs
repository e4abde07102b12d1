/*
 * Links named parameters to their base cells and rewrites formulas that refer to them. Cells
 * showing a display parameter register a base address under its name. Names that never got a cell
 * can be given a default value. Cells that use a parameter are recorded with their report, local
 * and global positions. ReplaceParameterRef turns each matching {name} into the default value, or
 * else into an R[..]C[..] offset from the using cell to the base cell.
 */
using System.Collections.Generic;

namespace Talrotro.ExpressData {
    public class ParameterReferenceController {
        /// <summary>
        /// Registering the same name again overwrites the earlier cell. defaultValue stays null, so
        /// references to this name become offsets.
        /// </summary>
        public void AddOneBaseAddressToMap(string name, int column, int row) {
            BaseAddress map = new BaseAddress();

            map.column = column;
            map.row = row;

            _baseAddressMap[name] = map;
        }

        /// <summary>
        /// Row i of nameValue holds a name at [i,0] and its value at [i,1]. A name already mapped
        /// to a cell keeps the cell, so cell addresses win over defaults.
        /// </summary>
        public void AddDefaultValuesToMap(string[,] nameValue) {
            for (int i = 0; i < nameValue.GetLength(0); ++i) {
                if (!_baseAddressMap.ContainsKey(nameValue[i, 0])) {
                    BaseAddress map = new BaseAddress();
                    map.defaultValue = nameValue[i, 1];

                    _baseAddressMap[nameValue[i, 0]] = map;
                }
            }
        }

        /// <summary>
        /// Each entry object is changed in place to carry the using cell's global position, and
        /// then the list's entries are kept.
        /// </summary>
        public void AddModelInfo(int columnGlocal, int rowGlobal, List<RelativeToBaseAddress> modelRefs) {
            for (int i = 0; i < modelRefs.Count; ++i) {
                RelativeToBaseAddress temp = modelRefs[i];
                temp.columnGlobal = columnGlocal;
                temp.rowGlobal = rowGlobal;
            }
            _modelInfo.AddRange(modelRefs);
        }

        /// <summary>
        /// Example: a base at column 2, row 5 and a using cell at global column 4, row 1 turn
        /// {name} into R[4]C[-2]. Only entries whose report is this same object and whose local
        /// cell equals (column, row) apply.
        /// </summary>
        public string ReplaceParameterRef(int column, int row, IReportDataExpressData report, string formula) {
            foreach (RelativeToBaseAddress each in _modelInfo) {
                BaseAddress? baseAddress;
                // Names with no entry leave baseAddress null, and those references are skipped, so
                // their placeholders remain in the formula.
                _baseAddressMap.TryGetValue(each.name, out baseAddress);
                if (null != baseAddress &&
                    report == each.report &&
                    column == each.columnLocal &&
                    row == each.rowLocal) {
                    var v = "{" + each.name + "}";
                    // A default value, set only for names without a registered cell, is used
                    // instead of an offset.
                    var replacement = baseAddress.Value.defaultValue ?? $"R[{baseAddress.Value.row - each.rowGlobal}]C[{baseAddress.Value.column - each.columnGlobal}]";
                    formula = formula.Replace(v, replacement);
                }
            }
            return formula;
        }

        private Dictionary<string, BaseAddress?> _baseAddressMap = new Dictionary<string, BaseAddress?>();
        private List<RelativeToBaseAddress> _modelInfo = new List<RelativeToBaseAddress>();
    }
}
