/*
 * Search scopes step by 100, and All is 100, so 0 has no name.
 */
namespace SELMELIN.Data
{
    public enum SearchCategoryEnum
    {
        All = 100,
        Company = 200,
        Product = 300,
        Request = 400
    }
}
