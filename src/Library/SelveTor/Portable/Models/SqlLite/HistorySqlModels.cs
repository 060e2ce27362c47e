using System;
using SQLite;

namespace Library.SelveTor.Portable.Models.SqlLite
{
    /// <summary>
    /// An item of the proof-of-posting history kept on the phone, with its certificate once one
    /// was fetched. A row the user deleted stays as Deleted, so the next sync does not bring it back.
    /// </summary>
    public class ProofsOfPostageModel
    {
        [PrimaryKey]
        public string ReferenceNumber { get; set; }

        public string Label2DBarcode { get; set; }

        public string ServiceName { get; set; }

        public DateTime PostedOn { get; set; }

        public byte[] PdfBytes { get; set; }

        public bool Deleted { get; set; }
    }

    /// <summary>
    /// A photo of a paper receipt the user took and named; the image is a file in the app's folder.
    /// </summary>
    public class MyProofsOfPostingModel
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public string Name { get; set; }

        public DateTime TimeStamp { get; set; }

        public string FileName { get; set; }
    }
}
