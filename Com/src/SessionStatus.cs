/// <summary>
/// 세션 상태
/// </summary>
internal enum SessionStatus {
    Idle,
    Ready,
    Processing,
    Burning,
    Error
}
