/*
 * Gives derived parsers a cursor over one signature string. Each scan returns the text from the
 * cursor to a delimiter and moves either past it or onto it. ParseSignature stores the string but
 * leaves the cursor where it was, so ResetPosition is needed before parsing again.
 */
using System;
using DependDB.Util.MethodSignatures;

namespace DependDB.Util.Signatures.Parsers
{
  public abstract class BaseUniqueSignatureParser : IUniqueSignatureParser
  {
    private int _pos;
    private string _signature;
    private string _tempPart = "";

    protected string FetchedPart
    {
      get { return _tempPart; }
    }

    protected string MoveNext(string str = null, bool skip = true)
    {
      // With no delimiter, the rest of the string is returned and the cursor lands at the end.
      // Example: on "A.B(C)" from 0, MoveNext("(") gives "A.B" and moves to 4; MoveNext(")") then
      // gives "C".
      var strPos = str == null ? _signature.Length : _signature.IndexOf(str, _pos, StringComparison.Ordinal);

      if (strPos != -1)
      {
        var returnVal = _signature.Substring(_pos, strPos - _pos);
        _pos = skip && str != null ? strPos + str.Length : strPos;

        return returnVal;
      }

      // A missing delimiter throws with the generic Signature.Type and leaves the cursor
      // unchanged.
      throw new InvalidSignatureException(_signature, Signature.Type);
    }

    protected string MoveLast(string str = null, bool skip = true)
    {
      // LastIndexOf searches backwards from the end over the part not yet consumed. For example,
      // on "a.b.c" from 0, MoveLast(".") gives "a.b" and moves to 4.
      var strPos = str == null
                     ? _signature.Length
                     : _signature.LastIndexOf(str, _signature.Length - 1, _signature.Length - _pos, StringComparison.Ordinal);

      if (strPos != -1)
      {
        var returnVal = _signature.Substring(_pos, strPos - _pos);
        _pos = skip && str != null ? strPos + str.Length : strPos;

        return returnVal;
      }

      throw new InvalidSignatureException(_signature, Signature.Type);
    }

    protected bool TryFetchNext(string str, bool skip = true)
    {
      var strPos = _signature.IndexOf(str, _pos, StringComparison.Ordinal);
      if (strPos != -1)
      {
        // Unlike MoveNext, a miss returns false and leaves both the cursor and FetchedPart
        // unchanged.
        _tempPart = _signature.Substring(_pos, strPos - _pos);
        _pos = skip ? strPos + str.Length : strPos;
        return true;
      }
      return false;
    }

    protected bool TryFetchLast(string str, bool skip = true)
    {
      var strPos = _signature.LastIndexOf(str, _signature.Length - 1, _signature.Length - _pos, StringComparison.Ordinal);
      if (strPos != -1)
      {
        _tempPart = _signature.Substring(_pos, strPos - _pos);
        _pos = skip ? strPos + str.Length : strPos;
        return true;
      }
      return false;
    }

    protected void ResetPosition()
    {
      _pos = 0;
    }

    public virtual void ParseSignature(string signature)
    {
      ArgumentUtility.CheckNotNull("signature", signature);
      _signature = signature;
    }
  }
}
