// Stand-in for the enums of Microsoft.Office.Interop.Excel that the code names (values as Excel's).
namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// Each enum has only some of Excel's members.
    /// </summary>
    public enum XlFileFormat { xlOpenXMLWorkbook = 51 }

    public enum XlSaveAsAccessMode { xlNoChange = 1 }

    public enum XlWBATemplate { xlWBATWorksheet = -4167 }

    public enum XlCalculation { xlCalculationAutomatic = -4105, xlCalculationManual = -4135 }

    public enum XlSaveConflictResolution { xlLocalSessionChanges = 2 }

    public enum XlFormatConditionType { xlExpression = 2 }

    public enum XlUnderlineStyle { xlUnderlineStyleNone = -4142, xlUnderlineStyleSingle = 2 }

    public enum XlReferenceStyle { xlA1 = 1 }

    public enum XlInsertShiftDirection { xlShiftToRight = -4161 }

    public enum XlInsertFormatOrigin { xlFormatFromRightOrBelow = 1 }

    public enum XlAutoFillType { xlFillDefault = 0 }
}
