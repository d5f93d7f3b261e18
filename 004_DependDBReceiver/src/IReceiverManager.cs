/*
 * Contract for one receive pass; Execute reports whether packages were found.
 */
using System.ComponentModel.Composition;

using DependDB.Database;
using DependDB.Database.Entities;
using DependDB.Receiver.DataProviders;

namespace DependDB.Receiver
{
  public interface IReceiverManager
  {
    bool Execute();
  }
}
