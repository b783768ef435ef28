/*
 * Names the request, offer and offering company that identify a quote conversation; each is an int
 * that reads 0 until set.
 */
namespace SELMELIN.Data
{
    public class QuoteConversationInfo
    {
        private int _request_id;
        private int _offer_id;
        private int _offerer_company_id;

        public int request_id
        {
            get { return _request_id; }
            set { _request_id = value; }
        }

        public int offer_id
        {
            get { return _offer_id; }
            set { _offer_id = value; }
        }

        public int offerer_company_id
        {
            get { return _offerer_company_id; }
            set { _offerer_company_id = value; }
        }
    }
}
