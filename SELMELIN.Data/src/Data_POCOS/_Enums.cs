namespace SELMELIN.Data.Data_POCOS
{
    /// <summary>
    /// Enumerations of the data layer's own view models.
    /// </summary>
    public class _Enums
    {
        /// <summary>
        /// What the validation of a batch-imported user found wrong with the row.
        /// </summary>
        public enum ImportStatus
        {
            InvalidEmail,
            EmailExists,
            InvalidPassword,
            UsernameExists,
            StoreCodeNotExists,
            RoleNotExists
        }
    }
}
