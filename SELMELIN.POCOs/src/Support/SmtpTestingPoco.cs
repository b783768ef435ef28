/*
 * Bundles SMTP connection settings and a test message into one object so they can be passed
 * together. The single constructor requires all sixteen values.
 */
namespace SELMELIN.POCOs.Support
{
    public class SmtpTestingPoco
    {
        public string smHost { get; set; }
        /// <summary>
        /// The port is kept as a string, so any conversion to a number happens wherever these
        /// values are used.
        /// </summary>
        public string smPort { get; set; }
        public string smUsername { get; set; }
        public string smPassword { get; set; }
        public string mailFrom { get; set; }
        public string mailTo { get; set; }
        public string mailBody { get; set; }
        public string mailSubject { get; set; }
        public string smTargetName { get; set; }
        public string smDelFormat { get; set; }
        public string smDelMethod { get; set; }
        public string smDomain { get; set; }
        public string smPickupFolder { get; set; }
        public bool smUseSSL { get; set; }
        public bool smUseDefCreds { get; set; }
        public int smTimeOut { get; set; }

        /// <summary>
        /// The parameter order differs from the property order. The 11th argument, mailTarget,
        /// becomes mailTo and the 12th, mailSender, becomes mailFrom, so swapping them changes
        /// which address sends and which receives.
        /// </summary>
        public SmtpTestingPoco(string Host, string Port, string username, string password, string smTarNam, string delFormat, string delMeth, string domain, bool useSSL, bool useDefCredentials, string mailTarget, string mailSender, string mailSubj, string mailBody, int timeOut, string pickupFold)
        {
            this.smHost = Host;
            this.smPort = Port;
            this.smUsername = username;
            this.smPassword = password;
            this.smTargetName = smTarNam;
            this.smUseSSL = useSSL;
            this.smUseDefCreds = useDefCredentials;
            this.smDelFormat = delFormat;
            this.smDelMethod = delMeth;
            this.mailTo = mailTarget;
            this.mailFrom = mailSender;
            this.mailSubject = mailSubj;
            // The parameter mailBody hides the property of the same name, so this. is needed to
            // assign the property rather than the parameter.
            this.mailBody = mailBody;
            this.smTimeOut = timeOut;
            this.smDomain = domain;
            this.smPickupFolder = pickupFold;
        }
    }
}
