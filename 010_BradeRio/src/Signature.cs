/*
 * Data model for a signature: its image bytes, a hash, a current flag, the owning user's id, a
 * target, and the sessions that reference it as doctor or as technician.
 */
using System;
using System.Collections.Generic;
using BradeRio.Models.Base;

namespace BradeRio;

[Serializable]
public class Signature : BaseInteroperableModel
{
    public byte[] SignatureImageBytes { get; set; }

    public string SignatureHash { get; set; }

    public bool Current { get; set; }

    public int UserId { get; set; }

    public SignatureTarget Target { get; set; }

    public virtual List<Session> SessionsAsDoctor { get; set; }

    public virtual List<Session> SessionsAsTechnician { get; set; }
}
