namespace IXNEVAN.SSP.Module.SelfService.Model.Enums
{
    /// <summary>
    /// Account commands (MsgOut.Cmd) after which the ticket keeps its account fields or its e-mail address.
    /// </summary>
    public enum EnumActivityCommandType
    {
        /// <summary>
        /// The numbers must match the Cmd values stored in MsgOut.
        /// </summary>
        CreateRegMessageOnly = 6,
        ResetResendRegMessage = 7
    }
}
