namespace SELMELIN.Data
{
    public partial class RalreTroManager
    {
    }
}
