/*
 * Contract over the MsgOut and MsgIn tables. It adds an outgoing user command or an incoming
 * message, updates either one's status, reads a ticket's latest command status, and lists new
 * entries.
 */
using System.Collections.Generic;
using Dapper;
using IXNEVAN.SSP.Module.SelfService.Model.Domain;
using System.ComponentModel.Composition;

namespace IXNEVAN.SSP.Module.SelfService.Services.MsgInOut
{
    public interface IMsgInOutService
    {
        int CreateUser(UserModelCmd user);
        int CreateMsgIn(MsgIn msg);
        void UpdateMsgOutStatus(long id, int status);
        void UpdateMsgInStatus(int id, int status);
        UserCmdStatus GetUserCmdStatusByTicketId(int ticketId);
        List<MsgOut> getNewMsgOut();
        List<MsgIn> getNewMsgIn();
    }
}
