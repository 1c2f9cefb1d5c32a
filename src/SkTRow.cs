/*
 * Shows one row of up to three skill symbols, one per column spot. Symbols are created lazily, and
 * a slot whose data entry is null is hidden. While populating, the row also sets the data lock of
 * linked symbols in the following row, which that row reads when it populates.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkTRow : MonoBehaviour
{

	SkTSymbol[] _symbols;

	public SkTRow()
	{
	}

	public void Populate(int rowIdx, List<TDSkillTree.Symbol> rowData, List<TDSkillTree.Symbol> nextRowData)
	{
		// rowIdx / 2 is the page index, e.g. row 5 is page 2. Every symbol in the row is locked
		// when that index exceeds lastUnlocked.
		bool lockedRow = rowIdx / 2 > SkillTreeController.instance.lastUnlocked;
		bool needInit = false;
		
		if (_symbols == null) {
			_symbols = new SkTSymbol[3];
			needInit = true;
		}
		int col = 0;
		foreach (var symbol in rowData) {
			if (symbol != null) {
				SkTSymbol symbolController;
				if (needInit || _symbols[col] == null) {
					var spot = transform.Find("symbol" + (col + 1) + "_spot");
					var prefab = Resources.Load("SkillTree/SkT_Symbol") as GameObject;
					var symbolObj = Object.Instantiate(prefab) as GameObject;
					symbolController = symbolObj.GetComponent<SkTSymbol>();
					Utils.addChild(spot.gameObject, symbolController.gameObject, 0f, 0f, 0f);
					_symbols[col] = symbolController;
				} else {
					symbolController = _symbols[col];
					symbolController.gameObject.SetActive(true);
				}

				symbolController.HideAllConnectors();
				// check links to next row
				if (nextRowData != null) {
					foreach (var nextSymbol in nextRowData) {
						if (nextSymbol != null &&  isLinked(symbol, nextSymbol)) {
							int currentLevel = SkillTreeController.instance.getSkillLevel(symbol.name);
							// A following symbol stays locked until a linked symbol here has at
							// least one level. When several symbols link to it, the last one
							// visited decides.
							nextSymbol.locked = currentLevel <= 0;
						}
					}
				}

				// Only the chapter's first row counts as root, so its data lock alone does not
				// lock it.
				symbolController.Populate(symbol, rowIdx == 0, lockedRow);
			} else if (_symbols[col] != null) {
				_symbols[col].gameObject.SetActive(false);
			}
			col++;
		}
	}

	public void buildConnections(List<TDSkillTree.Symbol> rowData, List<TDSkillTree.Symbol> nextRowData)
	{
		int column = 0;
		foreach (var symbol in rowData) {
			if (symbol != null) {
				_symbols[column].HideAllConnectors();
				int nextColumn = 0;
				foreach (var nextSymbol in nextRowData) {
					if (nextSymbol != null && isLinked(symbol, nextSymbol)) {
						// The arm is chosen by column: the same column uses Middle, a higher
						// target column uses Bottom and a lower one uses Top, e.g. column 0 to
						// column 2 draws Bottom.
						if (column == nextColumn) {
							_symbols[column].ShowConnector(SkTSymbol.SymbolConnector.Middle, nextSymbol.locked);
						} else if (column < nextColumn) {
							_symbols[column].ShowConnector(SkTSymbol.SymbolConnector.Bottom, nextSymbol.locked);
						} else {
							_symbols[column].ShowConnector(SkTSymbol.SymbolConnector.Top, nextSymbol.locked);
						}
					}
					nextColumn++;
				}
			}
			column++;
		}
	}

	bool isLinked(TDSkillTree.Symbol a, TDSkillTree.Symbol b)
	{
		// Two symbols are linked when their links arrays share any tag, compared
		// case-insensitively.
		foreach (var link1 in a.links) {
			foreach (var link2 in b.links) {
				if (link1.ToLower() == link2.ToLower()) {
					return true;
				}
			}
		}
		return false;
	}

}
