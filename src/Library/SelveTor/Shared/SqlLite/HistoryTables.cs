using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Content;
using Library.SelveTor.Portable.Models.SqlLite;
using Library.SelveTor.Portable.Models.WebService;

namespace Library.SelveTor.Shared.SqlLite
{
    /// <summary>
    /// The proof-of-posting history on the phone, by reference number (tracking number or indicia id).
    /// </summary>
    public class SqlProofsOfPostage : SqlBase<ProofsOfPostageModel>
    {
        private ProofsOfPostageModel Find(string referenceNumber) => Table.FirstOrDefault(x => x.ReferenceNumber == referenceNumber);

        /// <summary>
        /// The stored item (with its certificate when one was fetched); null when unknown or deleted.
        /// </summary>
        public ProofsOfPostageModel GetItem(string referenceNumber)
        {
            var row = string.IsNullOrWhiteSpace(referenceNumber) ? null : Find(referenceNumber);
            return row == null || row.Deleted ? null : row;
        }

        /// <summary>
        /// Adds the items of the server's history not stored yet and refreshes the others; the
        /// certificates kept and the rows the user deleted stay as they are.
        /// </summary>
        public void SynchroniseWithLorviTraHistory(List<ProofsOfPostageHistoryEntryModel> history)
        {
            foreach (var entry in history.Where(x => !string.IsNullOrWhiteSpace(x?.MailPieceId)))
            {
                var row = Find(entry.MailPieceId) ?? new ProofsOfPostageModel { ReferenceNumber = entry.MailPieceId };
                if (!row.Deleted)
                {
                    row.Label2DBarcode = entry.Label2DBarcode;
                    row.ServiceName = entry.ServiceName;
                    row.PostedOn = entry.PostedOn;
                    Save(row);
                }
            }
        }

        public void SaveCertificate(string referenceNumber, byte[] pdfBytes)
        {
            var row = Find(referenceNumber) ?? new ProofsOfPostageModel { ReferenceNumber = referenceNumber, PostedOn = DateTime.Now };
            row.PdfBytes = pdfBytes;
            row.Deleted = false;
            Save(row);
        }

        /// <summary>
        /// The items not deleted, most recently posted first.
        /// </summary>
        public List<ProofsOfPostageHistoryEntryModel> GetHistory() => Table.Where(x => !x.Deleted).OrderByDescending(x => x.PostedOn).ToList()
            .Select(x => new ProofsOfPostageHistoryEntryModel { MailPieceId = x.ReferenceNumber, Label2DBarcode = x.Label2DBarcode, ServiceName = x.ServiceName, PostedOn = x.PostedOn })
            .ToList();

        public void DeleteSqlLiteItem(ProofsOfPostageHistoryEntryModel model)
        {
            if (string.IsNullOrWhiteSpace(model?.MailPieceId))
            {
                return;
            }
            var row = Find(model.MailPieceId) ?? new ProofsOfPostageModel { ReferenceNumber = model.MailPieceId };
            row.PdfBytes = null;
            row.Deleted = true;
            Save(row);
        }
    }

    /// <summary>
    /// The photos of paper receipts; each image is a file in the receipts folder of the app.
    /// </summary>
    public class SqlMyProofsOfPosting : SqlBase<MyProofsOfPostingModel>
    {
        public const string FolderName = "paper_receipts";

        public static string GetImagePath(Context context, MyProofsOfPostingModel model) => Path.Combine(context.FilesDir.AbsolutePath, FolderName, model.FileName ?? string.Empty);

        /// <summary>
        /// The receipts whose image is still there, newest first.
        /// </summary>
        public List<MyProofsOfPostingModel> GetItemsOrdered(Context context) => Table.OrderByDescending(x => x.TimeStamp).ToList()
            .Where(x => File.Exists(GetImagePath(context, x))).ToList();

        public MyProofsOfPostingModel GetItem(int id) => Table.FirstOrDefault(x => x.Id == id);

        /// <summary>
        /// Copies the photo into the receipts folder and stores it under the name given.
        /// </summary>
        public MyProofsOfPostingModel Insert(Context context, string name, string photoPath)
        {
            var model = new MyProofsOfPostingModel { Name = name, TimeStamp = DateTime.Now, FileName = Guid.NewGuid().ToString("N") + Path.GetExtension(photoPath) };
            string path = GetImagePath(context, model);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.Copy(photoPath, path, true);
            Connection.Insert(model);
            return model;
        }

        public void Delete(Context context, int id)
        {
            var model = GetItem(id);
            if (model == null)
            {
                return;
            }
            File.Delete(GetImagePath(context, model));
            Connection.Delete<MyProofsOfPostingModel>(id);
        }
    }
}
