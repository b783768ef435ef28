/*
 * Stores uploaded images as byte arrays and reads them back as streams. Uploads are written
 * through a repository built on the spot from the "FilesDb" connection string with the Npgsql
 * provider. Reads go through the repository that the constructor was given or built. Both methods
 * log failures and return a sentinel instead of throwing: 0 for an upload, null for a read.
 */
using SELMELIN.POCOs.Tasks;
using SELMELIN.Data.Repositories;
using System;
using System.Linq;
using System.IO;
using System.Configuration;
using BTInfra.Data;

namespace SELMELIN.Data.Services
{
    public class FilesService
    {
        public FilesService(string dbConnString, string DbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            imageRepo = new ImagesRepository(dbconnstr, dbprovider, "id");
        }
        public FilesService(ImagesRepository imageRepo)
        {
            this.imageRepo = imageRepo;
        }
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }

        private ImagesRepository imageRepo { get; set; }

        public int UploadImage(System.Web.HttpPostedFile file, int personID, int companyID)
        {
            try
            {
                byte[] imgbyte;
                // Reads exactly ContentLength bytes from the posted stream; disposing the reader
                // also closes the upload's input stream.
                using (BinaryReader br = new BinaryReader(file.InputStream))
                {
                    imgbyte = br.ReadBytes(file.ContentLength);
                }
                // This local variable shadows the imageRepo property, so the instance repository
                // plays no part in uploads.
                ImagesRepository imageRepo =
                    new ImagesRepository(
                        ConfigurationManager.ConnectionStrings["FilesDb"].ToString(),
                        "Npgsql",
                        "id"
                    );

                Images data = new Images();
                {
                    data.image = imgbyte;
                    data.file_name = file.FileName;
                    // Gives the extension without its dot: "scan.PNG" gives "PNG", and a name with
                    // no extension gives an empty string.
                    data.file_extension = Path.GetExtension(file.FileName).TrimStart('.');
                    data.company_id = companyID;
                    data.create_user = personID;
                    data.last_user = personID;
                };
                return imageRepo.Insert(data).id;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:FilesService:UploadFile", $"personID: {personID}");
                return 0;
            }
        }
        public Stream GetImage(int id)
        {
            try
            {
                Stream stream = new MemoryStream();
                // A missing id yields null here, and the next line's dereference then throws into
                // the catch, so the caller gets null.
                Images img = imageRepo.GetData($"id = {id}", null).ToList().FirstOrDefault();
                stream.Write(img.image, 0, img.image.Length);
                // Rewinds the stream so the caller reads the image from its first byte; the caller
                // owns the stream and disposes it.
                stream.Position = 0;
                return stream;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:FilesService::GetImage", id.ToString());
                return null;
            }
        }

    }
}
