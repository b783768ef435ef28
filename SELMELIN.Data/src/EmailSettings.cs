using Selmelin.Data.Services;

public class EmailSettings
{
    //Mail From
    public string MailFrom { get; set; }

    //Mail From Description
    public string MailFromDescr { get; set; }

    //Mail Server
    public string MailServer { get; set; }

    //Mail Port
    public int MailPort { get; set; }

    //Use Credentials
    public bool UseEmailCredentials { get; set; }

    //Mail Username
    public string MailUser { get; set; }

    //Mail Password
    public string MailPass { get; set; }

    //Selmelin host
    public string SelmelinHost { get; set; }

    //Attachments
    public byte[] Attachment { get; set; }


    public string AttachmentName { get; set; }

    public string AttachmentType { get; set; }

    //Templated mail service: sender, service token and address, template and the approval page
    public string senderEmail { get; set; }
    public string senderDisplayName { get; set; }
    public string serviceToken { get; set; }
    public string baseUrl { get; set; }
    public string templateAlias { get; set; }
    public string approvalUrl { get; set; }


}
