/*
 * Distinct coordinate types for a piece's home cell and its current cell, each with its own row
 * and column types. Because they are separate types, the compiler rejects a right index where a
 * real one is expected.
 */
using Utils;

namespace GameLogic
{
    // The cell a piece belongs to in the picture.
    public class RightCoord : SetInfo2<RightCoord, RightRow, RightColumn> {
        public RightCoord(int rowCount, int columnCount, int startIndex1, int startIndex2) : base(rowCount, columnCount, startIndex1, startIndex2) {
        }
    }

    // The cell where a piece is now.
    public class RealCoord : SetInfo2<RealCoord, RealRow, RealColumn> {
        public RealCoord(int rowCount, int columnCount, int startIndex1, int startIndex2) : base(rowCount, columnCount, startIndex1, startIndex2) {
        }
    }

    public class RightRow : SetInfo1<RightRow> {
        public RightRow(int count, int startIndex) : base(count, startIndex) {
        }
    }

    public class RightColumn : SetInfo1<RightColumn> {
        public RightColumn(int count, int startIndex) : base(count, startIndex) {
        }
    }

    public class RealRow : SetInfo1<RealRow> {
        public RealRow(int count, int startIndex) : base(count, startIndex) {
        }
    }

    public class RealColumn : SetInfo1<RealColumn> {
        public RealColumn(int count, int startIndex) : base(count, startIndex) {
        }
    }
}
