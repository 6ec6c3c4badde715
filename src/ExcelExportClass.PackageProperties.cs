/*
 * Copies author and date metadata from `doc` into the package's core properties, and converts
 * pixel sizes to EMUs.
 */
using System;
using DocumentFormat.OpenXml.Packaging;

namespace OpenXMLExcelExporter
{
    public partial class ExcelExportClass
    {
        private void SetPackageProperties(OpenXmlPackage document)
        {
            document.PackageProperties.Creator = doc.Editor;
            document.PackageProperties.Created = doc.GetCreationDate();
            document.PackageProperties.Modified = doc.GetModificationDate();
            document.PackageProperties.LastModifiedBy = doc.Editor;
        }        

        private double syteto_Pixel2EMU(double value)
        {
            // One pixel at 96 DPI is 914400/96 = 9525 EMUs, so 10 px gives 95250.
            return Math.Round(value * 9525d);
        }
    }
}
