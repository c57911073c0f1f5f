/*
 * Reply to a blob load, holding a status and, when data is present, its content type and bytes.
 */
namespace IXNEVAN.SSP.Module.SelfService.Integration.Commands.BlobStore
{
    public class LoadBlobResult
    {
        /// <summary>
        /// Status-only form; BinaryData and ContentType stay null, so readers should check Status
        /// before using them.
        /// </summary>
        public LoadBlobResult(StatusEnum status)
        {
            Status = status;
        }

        public LoadBlobResult(string contentType, byte[] binaryData, StatusEnum status)
        {
            BinaryData = binaryData;
            Status = status;
            ContentType = contentType;
        }

        public byte[] BinaryData
        {
            get;
            set;
        }

        public StatusEnum Status
        {
            get;
            set;
        }

        public string ContentType
        {
            get;
            set;
        }

        /// <summary>
        /// NotFound is 1 here but 2 in QueryFileItemResult, so statuses must not be compared as
        /// numbers across result types.
        /// </summary>
        public enum StatusEnum
        {
            OK = 0,
            NotFound = 1,
            Error = 2,
        }
    }
}
