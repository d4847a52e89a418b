/*
 * Error codes with implicit values counted upward from UnknownError at 0. UnknownError is also
 * what an unset field holds.
 */
using Zaldenia.Core.GraphQl.Attributes;
using Newtonsoft.Json;

namespace Zaldenia.Talralin.Server.Common;

[JsonConverter(typeof(TolerantEnumConverter))]
public enum ErrorCode
{
    UnknownError,

    InvalidCredentials,

    MeldingFailed,

    CouldNotRegisterNotifications,

    CouldNotDeregisterNotifications,

    NotSignedin,

    InvalidForm,

    DoubleEntry,

    InvalidLanguageCode,

    ParcelNotFound,

    EventNotFound,

    NewsNotFound,

    AddressNotFound,

    CommentNotFound,

    RideNotFound,

    ClubNotFound,

    ClubBannerNotFound,

    MemberNotFound,

    MemberUnAuthorized,

    NotMemberOfClub,

    InvalidFiles,

    LoginTypeNotSupported,

    InvalidCode,
    
    TooManyMembers,
    
    NoLocationAvailable,
    
    GroupNotFound, 
    
    ItemNotFound,
    
    OutOfRange,
    
    NoLabelProvided,
    
    /// <summary>
    /// WaiverNotAccepted is 29, the last of the thirty codes. Inserting a member above it renumbers
    /// it and every later code.
    /// </summary>
    WaiverNotAccepted,
}
