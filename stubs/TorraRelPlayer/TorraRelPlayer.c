/*
 * Plain stand-in for TorraRelPlayer.dll, the camera maker's native 360 player engine (a renderer
 * that decodes, draws the view, takes screenshots, records the screen and encodes panoramas).
 * That engine can't be had and is not rebuilt here. This DLL exports the 44 entry points that
 * src/Player/PlayerNative.cs imports, so that the program's own code runs: it shows a blank child
 * window, keeps the state it is given, decodes and draws nothing, writes a blank image for a
 * screenshot, and "encodes" a recording or an export by copying the movie. Export and recording
 * report from a thread of their own, as an engine does.
 *
 * Build (32-bit x86, as GartaVia.exe prefers 32-bit; --kill-at keeps the __stdcall names undecorated):
 *   i686-w64-mingw32-gcc -shared -O2 -static-libgcc -Wl,--kill-at -o TorraRelPlayer.dll TorraRelPlayer.c -luser32 -lgdi32
 */
#include <windows.h>
#include <stdlib.h>
#include <wchar.h>

#define EXPORT __declspec(dllexport)
#define E_FAIL_RESULT ((int)0x80004005)

/* PlayerStatus values of the program */
enum { StatusClosed, StatusReady, StatusOpenPending, StatusOpened, StatusStarted, StatusPaused, StatusStopped };
/* recording status values that RecordingStatusCallback reads: 0 done, 1 failed, others encoding */
enum { RecordingSucceeded = 0, RecordingFailed = 1, RecordingEncoding = 3 };
enum { MaxZoomLevel = 4 };

typedef void (__cdecl *NotifyStatusFunc)(INT32 state, void *userData);
typedef void (__cdecl *ProgressFunc)(INT64 hnsTime, void *userData);
typedef void (__cdecl *NotifyRateFunc)(float rate, void *userData);
typedef void (__cdecl *ContinuePlaylistFunc)(UINT64 resumeCode, void *userData);
typedef void (__cdecl *NotifyFileChangeFunc)(const wchar_t *filePath, INT64 hnsSegmentOffset, void *userData);
typedef void (__cdecl *NotifyErrorFunc)(UINT32 errorCode, void *userData);
typedef void (__cdecl *GetFileInfoFunc)(const wchar_t *filePath, UINT32 fileIndex, void *userData);
typedef void (__cdecl *RecordingStatusFunc)(UINT32 recordingStatus, const wchar_t *outputFilePath, void *userData);
typedef void (__cdecl *RecordingEncoderProgressFunc)(float progress, void *userData);
typedef void (__cdecl *ScreenshotCompletedFunc)(BOOL success, const wchar_t *outputFilePath, void *userData);
typedef void (__cdecl *EqrectExportStatusFunc)(UINT32 status, const wchar_t *outputFilePath, void *userData);
typedef void (__cdecl *EqrectExportProgressFunc)(float progress, void *userData);

typedef struct Player
{
    HWND window;
    int width, height;

    NotifyStatusFunc notifyStatus;
    ProgressFunc progress;
    NotifyRateFunc notifyRate;
    ContinuePlaylistFunc continuePlaylist;
    NotifyFileChangeFunc notifyFileChange;
    NotifyErrorFunc notifyError;
    GetFileInfoFunc getFileInfo;
    RecordingStatusFunc recordingStatus;
    RecordingEncoderProgressFunc recordingEncoderProgress;
    ScreenshotCompletedFunc screenshotCompleted;
    void *userData;

    wchar_t **playlist;
    int playlistCount;
    UINT32 fileIndex;
    int state;
    INT64 hnsPosition;
    int rateIndex;
    BOOL scrub;
    int zoomLevel, tableType, gamma, decoderSetting, dateFormat, speedFormat;
    BOOL flip, drawTitle, drawSpeed, drawTime;
    wchar_t *title;
    int dragX, dragY;

    wchar_t *recordingSource;
    volatile LONG recordingCanceled;
    volatile LONG exportCanceled;
} Player;

static const wchar_t WindowClassName[] = L"TorraRelPlayerStandIn";
static const float Rates[] = { 0.25f, 0.5f, 1.0f, 2.0f, 4.0f };
static const int NormalRateIndex = 2;
static HINSTANCE module;
static int serviceState = -1;

/* a 1x1 black PNG: the stand-in draws no picture */
static const unsigned char BlankPng[] = {
    0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0x00, 0x00, 0x00, 0x0D, 0x49, 0x48, 0x44, 0x52,
    0x00, 0x00, 0x00, 0x01, 0x00, 0x00, 0x00, 0x01, 0x08, 0x02, 0x00, 0x00, 0x00, 0x90, 0x77, 0x53,
    0xDE, 0x00, 0x00, 0x00, 0x0C, 0x49, 0x44, 0x41, 0x54, 0x78, 0xDA, 0x63, 0x60, 0x60, 0x60, 0x00,
    0x00, 0x00, 0x04, 0x00, 0x01, 0xC8, 0xEA, 0xEB, 0xF9, 0x00, 0x00, 0x00, 0x00, 0x49, 0x45, 0x4E,
    0x44, 0xAE, 0x42, 0x60, 0x82,
};

BOOL WINAPI DllMain(HINSTANCE instance, DWORD reason, LPVOID reserved)
{
    if (reason == DLL_PROCESS_ATTACH)
        module = instance;
    return TRUE;
}

static void NotifyState(Player *player, int state)
{
    player->state = state;
    if (player->notifyStatus)
        player->notifyStatus(state, player->userData);
}

static void NotifyPosition(Player *player)
{
    if (player->progress)
        player->progress(player->hnsPosition, player->userData);
}

static void FreePlaylist(Player *player)
{
    for (int i = 0; i < player->playlistCount; i++)
        free(player->playlist[i]);
    free(player->playlist);
    player->playlist = NULL;
    player->playlistCount = 0;
    player->fileIndex = 0;
}

/* A new empty file in the temporary folder; the caller writes over it. */
static BOOL NewTempFile(wchar_t *path)
{
    wchar_t folder[MAX_PATH];
    return GetTempPathW(MAX_PATH, folder) != 0 && GetTempFileNameW(folder, L"trp", 0, path) != 0;
}

static BOOL StartJob(LPTHREAD_START_ROUTINE routine, void *job)
{
    HANDLE thread = CreateThread(NULL, 0, routine, job, 0, NULL);
    if (thread == NULL)
        return FALSE;
    CloseHandle(thread);
    return TRUE;
}

EXPORT int __stdcall TorraRelPlayerServiceStartup(void)
{
    WNDCLASSW windowClass = { 0 };
    windowClass.lpfnWndProc = DefWindowProcW;
    windowClass.hInstance = module;
    windowClass.hCursor = LoadCursor(NULL, IDC_ARROW);
    windowClass.hbrBackground = (HBRUSH)GetStockObject(BLACK_BRUSH);
    windowClass.lpszClassName = WindowClassName;
    serviceState = (RegisterClassW(&windowClass) != 0 || GetLastError() == ERROR_CLASS_ALREADY_EXISTS) ? S_OK : E_FAIL_RESULT;
    return serviceState;
}

EXPORT void __stdcall TorraRelPlayerServiceShutdown(void)
{
    UnregisterClassW(WindowClassName, module);
    serviceState = -1;
}

EXPORT int __stdcall TorraRelPlayerGetState(void)
{
    return serviceState;
}

EXPORT Player *__stdcall TorraRelPlayerCreate(void)
{
    Player *player = calloc(1, sizeof(Player));
    if (player)
    {
        player->rateIndex = NormalRateIndex;
        player->gamma = 10;
    }
    return player;
}

EXPORT void __stdcall TorraRelPlayerDelete(Player *player)
{
    if (!player)
        return;
    FreePlaylist(player);
    free(player->title);
    free(player->recordingSource);
    free(player);
}

EXPORT HWND __stdcall TorraRelPlayerInitialize(Player *player, HWND parent, INT32 x, INT32 y, INT32 width, INT32 height)
{
    player->window = CreateWindowExW(0, WindowClassName, L"", WS_CHILD | WS_VISIBLE | WS_CLIPSIBLINGS,
        x, y, width, height, parent, NULL, module, NULL);
    player->width = width;
    player->height = height;
    return player->window;
}

EXPORT void *__stdcall TorraRelPlayerShutdown(Player *player)
{
    if (player->window)
        DestroyWindow(player->window);
    player->window = NULL;
    return NULL;
}

EXPORT void __stdcall TorraRelPlayerResizeWindow(Player *player, int width, int height)
{
    player->width = width;
    player->height = height;
    if (player->window)
        InvalidateRect(player->window, NULL, TRUE);
}

EXPORT void __stdcall TorraRelPlayerRepaint(Player *player)
{
    if (player->window)
        InvalidateRect(player->window, NULL, TRUE);
}

EXPORT void __stdcall TorraRelPlayerClearScreen(Player *player)
{
    TorraRelPlayerRepaint(player);
}

EXPORT void __stdcall TorraRelPlayerSetDelegate(Player *player,
    NotifyStatusFunc notifyStatus, ProgressFunc progress, NotifyRateFunc notifyRate,
    ContinuePlaylistFunc continuePlaylist, NotifyFileChangeFunc notifyFileChange, NotifyErrorFunc notifyError,
    GetFileInfoFunc getFileInfo, RecordingStatusFunc recordingStatus,
    RecordingEncoderProgressFunc recordingEncoderProgress, ScreenshotCompletedFunc screenshotCompleted, void *userData)
{
    player->notifyStatus = notifyStatus;
    player->progress = progress;
    player->notifyRate = notifyRate;
    player->continuePlaylist = continuePlaylist;
    player->notifyFileChange = notifyFileChange;
    player->notifyError = notifyError;
    player->getFileInfo = getFileInfo;
    player->recordingStatus = recordingStatus;
    player->recordingEncoderProgress = recordingEncoderProgress;
    player->screenshotCompleted = screenshotCompleted;
    player->userData = userData;
}

/* Returns 0 when at least one file was added; the first file is opened at once. */
EXPORT int __stdcall TorraRelPlayerAddToPlaylist(Player *player, const wchar_t **fileURLs, int fileURLCount)
{
    int start = player->playlistCount;
    wchar_t **list;
    if (fileURLCount <= 0 || (list = realloc(player->playlist, sizeof(wchar_t *) * (start + fileURLCount))) == NULL)
        return 1;
    player->playlist = list;
    for (int i = 0; i < fileURLCount; i++)
        if (fileURLs[i] && (list[player->playlistCount] = _wcsdup(fileURLs[i])) != NULL)
            player->playlistCount++;
    if (player->playlistCount == start)
        return 1;

    if (start == 0)
    {
        player->fileIndex = 0;
        player->hnsPosition = 0;
        if (player->notifyFileChange)
            player->notifyFileChange(list[0], 0, player->userData);
        if (player->getFileInfo)
            player->getFileInfo(list[0], 0, player->userData);
        NotifyState(player, StatusOpened);
    }
    return 0;
}

EXPORT BOOL __stdcall TorraRelPlayerClearPlaylist(Player *player)
{
    FreePlaylist(player);
    player->hnsPosition = 0;
    NotifyState(player, StatusReady);
    return TRUE;
}

EXPORT int __stdcall TorraRelPlayerContinuePlaylist(Player *player, UINT64 resumeCode)
{
    return S_OK;
}

EXPORT BOOL __stdcall TorraRelPlayerSetDecoderResolutionSetting(Player *player, int renderSetting)
{
    player->decoderSetting = renderSetting;
    return TRUE;
}

EXPORT BOOL __stdcall TorraRelPlayerPlay(Player *player)
{
    if (player->playlistCount == 0)
        return FALSE;
    NotifyState(player, StatusStarted);
    return TRUE;
}

EXPORT BOOL __stdcall TorraRelPlayerPause(Player *player)
{
    if (player->state != StatusStarted)
        return FALSE;
    NotifyState(player, StatusPaused);
    return TRUE;
}

EXPORT void __stdcall TorraRelPlayerStop(Player *player)
{
    if (player->playlistCount == 0)
        return;
    player->hnsPosition = 0;
    player->rateIndex = NormalRateIndex;
    NotifyState(player, StatusStopped);
}

EXPORT BOOL __stdcall TorraRelPlayerEnableScrub(Player *player, BOOL scrub, BOOL setNextPosition, INT64 hnsNextPosition)
{
    player->scrub = scrub;
    if (setNextPosition)
    {
        player->hnsPosition = hnsNextPosition;
        NotifyPosition(player);
    }
    return TRUE;
}

EXPORT BOOL __stdcall TorraRelPlayerSetPosition(Player *player, INT64 hnsTime)
{
    player->hnsPosition = hnsTime;
    NotifyPosition(player);
    return TRUE;
}

EXPORT BOOL __stdcall TorraRelPlayerGetPosition(Player *player, INT64 *hnsPositionInPlaylist, UINT32 *segmentIndex, INT64 *hnsPositionInSegment)
{
    *hnsPositionInPlaylist = player->hnsPosition;
    *segmentIndex = player->fileIndex;
    *hnsPositionInSegment = player->hnsPosition;
    return TRUE;
}

EXPORT void __stdcall TorraRelPlayerSetTableMode(Player *player, int tableType)
{
    player->tableType = tableType;
}

EXPORT void __stdcall TorraRelPlayerZoom(Player *player, int tableType, BOOL zoomIn)
{
    player->tableType = tableType;
    if (zoomIn && player->zoomLevel < MaxZoomLevel)
        player->zoomLevel++;
    else if (!zoomIn && player->zoomLevel > 0)
        player->zoomLevel--;
}

EXPORT void __stdcall TorraRelPlayerGetZoomStatus(Player *player, BOOL *canZoomIn, BOOL *canZoomOut)
{
    *canZoomIn = player->zoomLevel < MaxZoomLevel;
    *canZoomOut = player->zoomLevel > 0;
}

EXPORT void __stdcall TorraRelPlayerSetFlipMode(Player *player, BOOL flipMode)
{
    player->flip = flipMode;
}

static void ChangeRate(Player *player, int step)
{
    int index = player->rateIndex + step;
    if (index < 0 || index >= (int)(sizeof(Rates) / sizeof(Rates[0])))
        return;
    player->rateIndex = index;
    if (player->notifyRate)
        player->notifyRate(Rates[index], player->userData);
}

EXPORT void __stdcall TorraRelPlayerFastForward(Player *player)
{
    ChangeRate(player, 1);
}

EXPORT void __stdcall TorraRelPlayerRewind(Player *player)
{
    ChangeRate(player, -1);
}

EXPORT void __stdcall TorraRelPlayerDragStart(Player *player, int startX, int startY)
{
    player->dragX = startX;
    player->dragY = startY;
}

EXPORT void __stdcall TorraRelPlayerDragMove(Player *player, int moveX, int moveY, int newPositionX, int newPositionY)
{
    player->dragX = newPositionX;
    player->dragY = newPositionY;
}

EXPORT void __stdcall TorraRelPlayerGamma(Player *player, int gamma)
{
    player->gamma = gamma;
}

static void KeepTitle(Player *player, const wchar_t *title)
{
    if (title == NULL)
        return;
    free(player->title);
    player->title = _wcsdup(title);
}

EXPORT void __stdcall TorraRelPlayerSetFileInfo(Player *player, const wchar_t *filePath, UINT32 fileIndex, UINT64 fileTime,
    const float *speedArray, UINT32 speedInfoCount, const wchar_t *title)
{
    KeepTitle(player, title);
}

EXPORT void __stdcall TorraRelPlayerUpdateRenderSettings(Player *player, BOOL drawTitle, BOOL drawSpeed, BOOL drawTime, const wchar_t *title)
{
    player->drawTitle = drawTitle;
    player->drawSpeed = drawSpeed;
    player->drawTime = drawTime;
    KeepTitle(player, title);
}

EXPORT void __stdcall TorraRelPlayerUpdateDisplayDateFormat(Player *player, int displayDateFormatType)
{
    player->dateFormat = displayDateFormatType;
}

EXPORT void __stdcall TorraRelPlayerUpdateDisplaySpeedFormat(Player *player, int displaySpeedFormatType)
{
    player->speedFormat = displaySpeedFormatType;
}

/* Bit 0: Full HD, bit 1: 4K. A copy has no size limit. */
EXPORT UINT32 __stdcall TorraRelPlayerCheckEncodingCapability(Player *player)
{
    return 0x01 | 0x02;
}

/* Screenshot: a blank image in a temporary file, reported from a thread of its own. */
static DWORD WINAPI ScreenshotJob(void *argument)
{
    Player *player = argument;
    wchar_t path[MAX_PATH];
    BOOL written = FALSE;
    if (NewTempFile(path))
    {
        HANDLE file = CreateFileW(path, GENERIC_WRITE, 0, NULL, CREATE_ALWAYS, FILE_ATTRIBUTE_NORMAL, NULL);
        DWORD count = 0;
        if (file != INVALID_HANDLE_VALUE)
        {
            written = WriteFile(file, BlankPng, sizeof(BlankPng), &count, NULL) && count == sizeof(BlankPng);
            CloseHandle(file);
        }
    }
    if (player->screenshotCompleted)
        player->screenshotCompleted(written, written ? path : NULL, player->userData);
    return 0;
}

EXPORT BOOL __stdcall TorraRelPlayerTakeScreenshot(Player *player, INT64 hnsStartTime, UINT32 segmentIndex,
    BOOL drawTitle, BOOL drawTime, BOOL drawSpeed, const wchar_t *title, UINT64 fileTime, float speed)
{
    return StartJob(ScreenshotJob, player);
}

EXPORT void __stdcall TorraRelPlayerCallbackScreenshotCompletion(Player *player)
{
}

/* Screen recording: capture remembers the current movie; encoding copies it to a temporary file. */
EXPORT int __stdcall TorraRelPlayerScreenRecordingStartCapture(Player *player, INT64 hnsStartTime,
    BOOL drawTime, BOOL drawSpeed, BOOL drawTitle, UINT32 outputFrameWidth, UINT32 outputFrameHeight)
{
    if (player->fileIndex >= (UINT32)player->playlistCount)
        return E_FAIL_RESULT;
    free(player->recordingSource);
    player->recordingSource = _wcsdup(player->playlist[player->fileIndex]);
    player->recordingCanceled = 0;
    return player->recordingSource ? S_OK : E_FAIL_RESULT;
}

static DWORD WINAPI RecordingJob(void *argument)
{
    Player *player = argument;
    wchar_t path[MAX_PATH];
    BOOL copied;

    if (player->recordingStatus)
        player->recordingStatus(RecordingEncoding, NULL, player->userData);
    for (int step = 1; step <= 4 && !player->recordingCanceled; step++)
    {
        Sleep(200);
        if (player->recordingEncoderProgress)
            player->recordingEncoderProgress(step / 4.0f, player->userData);
    }
    copied = NewTempFile(path) && CopyFileW(player->recordingSource, path, FALSE);
    if (player->recordingCanceled)
    {
        if (copied)
            DeleteFileW(path);
        return 0;
    }
    if (player->recordingStatus)
        player->recordingStatus(copied ? RecordingSucceeded : RecordingFailed, copied ? path : NULL, player->userData);
    return 0;
}

EXPORT int __stdcall TorraRelPlayerScreenRecordingStartEncoding(Player *player)
{
    if (player->recordingSource == NULL)
        return E_FAIL_RESULT;
    return StartJob(RecordingJob, player) ? S_OK : E_FAIL_RESULT;
}

EXPORT void __stdcall TorraRelPlayerScreenRecordingCancel(Player *player)
{
    InterlockedExchange(&player->recordingCanceled, 1);
}

EXPORT void __stdcall TorraRelPlayerScreenRecordingContinue(Player *player)
{
}

/* Equirectangular export: the first movie is copied to the output path (no re-projection). */
typedef struct ExportJob
{
    Player *player;
    wchar_t *input;
    wchar_t *output;
    EqrectExportStatusFunc status;
    EqrectExportProgressFunc progress;
} ExportJob;

static DWORD WINAPI ExportJobRun(void *argument)
{
    ExportJob *job = argument;
    BOOL copied = FALSE;
    for (int step = 1; step <= 4 && !job->player->exportCanceled; step++)
    {
        Sleep(200);
        if (job->progress)
            job->progress(step / 5.0f, NULL);
    }
    if (!job->player->exportCanceled)
        copied = CopyFileW(job->input, job->output, FALSE);
    if (job->progress && copied)
        job->progress(1.0f, NULL);
    if (job->status)
        job->status(copied ? 0 : 1, job->output, NULL);
    free(job->input);
    free(job->output);
    free(job);
    return 0;
}

EXPORT int __stdcall TorraRelPlayerStartEquirectangularExport(Player *player, const wchar_t **filePaths, INT32 filePathCount,
    const wchar_t *outFilePath, UINT32 frameWidth, UINT32 frameHeight, INT32 gamma, BOOL flipOn,
    EqrectExportStatusFunc statusCallback, EqrectExportProgressFunc progressCallback)
{
    ExportJob *job;
    if (filePathCount < 1 || filePaths[0] == NULL || outFilePath == NULL || (job = calloc(1, sizeof(ExportJob))) == NULL)
        return E_FAIL_RESULT;
    job->player = player;
    job->input = _wcsdup(filePaths[0]);
    job->output = _wcsdup(outFilePath);
    job->status = statusCallback;
    job->progress = progressCallback;
    player->exportCanceled = 0;
    if (job->input && job->output && StartJob(ExportJobRun, job))
        return S_OK;
    free(job->input);
    free(job->output);
    free(job);
    return E_FAIL_RESULT;
}

EXPORT int __stdcall TorraRelPlayerCancelEquirectangularExport(Player *player)
{
    InterlockedExchange(&player->exportCanceled, 1);
    return S_OK;
}

EXPORT int __stdcall TorraRelPlayerContinueEquirectangularExport(Player *player)
{
    return S_OK;
}
