using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Timers;
using MediaCenter;
using prirenix.Utilities;
using Thread = System.Threading.Thread;
using Logger = prirenix.Utilities.SimpleLogger;

namespace PriviTia.COM
{
    public sealed class MCCore
    {
        #region Common MC Commands
        public const int WM_MC_COMMAND = 0x8338; // 33768;  // This is the message to tell MC to do something.
        public enum CLI_CommandParams
        {
            Play,
            Pause,
            Stop,
            Next,
            Previous,
            FastForward,
            Rewind,
            Mute,
            VolumeUp,
            VolumeDown,
            VolumeSet,
            ToggleShuffle,
            ToggleContinuous
        }

        public enum CLI_Options
        {
            Append,
            AudioCD,
            Bluray,
            Clear,
            Close,
            Command,
            Connect,
            DVDVideo,
            ExportToXML,
            Import,
            ImportAndPlay,
            Library,
            LibraryReadOnly,
            MCC,
            MediaServer,
            Mime,
            Mode,
            MonitorExtend,
            MonitorSwitch,
            MonitorToggle,
            Play,
            PlayReplace,
            Power,
            Protocol,
            Replace,
            Restart,
            ShowTreePath,
            SilentImport,
            Sleep,
            SoundcardSwitch,
            Start,
            Subscribe
        }

        public enum MC_COMMANDS
        {
            MCC_FIRST = 10000,
            MCC_PLAYBACK_SECTION = 10000,
            MCC_PLAY_PAUSE = 10000, // MCC_FIRST
            MCC_PLAY = 10001,
            MCC_STOP = 10002,
            MCC_NEXT = 10003,
            MCC_PREVIOUS = 10004,
            MCC_SHUFFLE = 10005,
            MCC_CONTINUOUS = 10006,
            MCC_OBSOLETE_10007 = 10007, // MCC_REPEAT
            MCC_FAST_FORWARD = 10008,
            MCC_REWIND = 10009,
            MCC_STOP_CONDITIONAL = 10010,
            MCC_SET_ZONE = 10011,
            MCC_TOGGLE_DISPLAY = 10012,
            MCC_SHOW_WINDOW = 10013,
            MCC_MINIMIZE_WINDOW = 10014,
            MCC_PLAY_CPLDB_INDEX = 10015,
            MCC_SHOW_DSP_STUDIO = 10016,
            MCC_VOLUME_MUTE = 10017,
            MCC_VOLUME_UP = 10018,
            MCC_VOLUME_DOWN = 10019,
            MCC_VOLUME_SET = 10020,
            MCC_SHOW_PLAYBACK_OPTIONS = 10021,
            MCC_SET_PAUSE = 10022,
            MCC_SET_CURRENTLY_PLAYING_RATING = 10023,
            MCC_SHOW_PLAYBACK_ENGINE_MENU = 10024,
            MCC_PLAY_NEXT_PLAYLIST = 10025,
            MCC_PLAY_PREVIOUS_PLAYLIST = 10026,
            MCC_MAXIMIZE_WINDOW = 10027,
            MCC_RESTORE_WINDOW = 10028,
            MCC_SET_PLAYERSTATUS = 10029,
            MCC_SET_ALTERNATE_PLAYBACK_SETTINGS = 10030,
            MCC_SET_PREVIEW_MODE_SETTINGS = 10031,
            MCC_SHOW_PLAYBACK_ENGINE_DISPLAY_PLUGIN_MENU = 10032,
            MCC_DVD_MENU = 10033,
            MCC_SEEK_FORWARD = 10034,
            MCC_SEEK_BACK = 10035,
            MCC_STOP_AFTER_CURRENT_FILE = 10036,
            MCC_DETACH_DISPLAY = 10037,
            MCC_SET_MODE_ZONE_SPECIFIC = 10038,
            MCC_STOP_INTERNAL = 10039,
            MCC_PLAYING_NOW_REMOVE_DUPLICATES = 10040,
            MCC_SHUFFLE_REMAINING = 10041,
            MCC_PLAY_FIRST_FILE = 10042,
            MCC_PLAY_LAST_FILE = 10043,
            MCC_PLAY_FILE_BY_STRING = 10044,
            MCC_PLAY_FILE_AGAIN = 10045,
            MCC_HANDLE_PLAYBACK_ERROR = 10046,
            MCC_PLAY_AUTOMATIC_PLAYLIST = 10047,
            MCC_SEEK = 10048,
            MCC_CLEAR_PLAYING_NOW_ZONE_SPECIFIC = 10049,
            MCC_PLAY_RADIO_LAST_FM = 10050,
            MCC_SHOW_ON_SCREEN_DISPLAY = 10051,
            MCC_SET_SUBTITLES = 10052,
            MCC_SET_AUDIO_STREAM = 10053,
            MCC_SET_VIDEO_STREAM = 10054,
            MCC_VIDEO_SCREEN_GRAB = 10055,
            MCC_SET_VOLUME_MODE = 10056,
            MCC_RESTART_PLAYBACK = 10057,
            MCC_FILE_SECTION = 20000,
            MCC_OPEN_FILE = 20000,
            MCC_OPEN_URL = 20001,
            MCC_PRINT_LIST = 20002,
            MCC_EXPORT_PLAYLIST = 20003,
            MCC_EXPORT_ALL_PLAYLISTS = 20004,
            MCC_UPLOAD_FILES = 20005,
            MCC_EMAIL_FILES = 20006,
            MCC_EXIT = 20007,
            MCC_UPDATE_LIBRARY = 20008,
            MCC_CLEAR_LIBRARY = 20009,
            MCC_EXPORT_LIBRARY = 20010,
            MCC_BACKUP_LIBRARY = 20011,
            MCC_RESTORE_LIBRARY = 20012,
            MCC_LIBRARY_MANAGER = 20013,
            MCC_IMAGE_ACQUIRE = 20014,
            MCC_PRINT_IMAGES = 20015,
            MCC_PRINT = 20016,
            MCC_OBSOLETE_20017 = 20017,
            MCC_OBSOLETE_20018 = 20018,
            MCC_OBSOLETE_20019 = 20019,
            MCC_OBSOLETE_20020 = 20020,
            MCC_OBSOLETE_20021 = 20021,
            MCC_OBSOLETE_20022 = 20022,
            MCC_OBSOLETE_20023 = 20023,
            MCC_IMPORT_PLAYLIST = 20024,
            MCC_LOAD_LIBRARY = 20025,
            MCC_SYNC_LIBRARY = 20026,
            MCC_EMAIL_PODCAST_FEED = 20027,
            MCC_LOAD_LIBRARY_READ_ONLY = 20028,
            MCC_ADD_LIBRARY = 20029,
            MCC_EXPORT_ITUNES = 20030,
            MCC_DISCONNECT_LIBRARY = 20031,
            MCC_SYNC_WITH_LIBRARY_SERVER = 20032,
            MCC_STOP_ALL_ZONES = 20033,
            MCC_CLONE_LIBRARY = 20034,
            MCC_EDIT_SECTION = 21000,
            MCC_COPY = 21000,
            MCC_PASTE = 21001,
            MCC_SELECT_ALL = 21002,
            MCC_SELECT_INVERT = 21003,
            MCC_DELETE = 21004,
            MCC_RENAME = 21005,
            MCC_UNDO = 21006,
            MCC_REDO = 21007,
            MCC_QUICK_SEARCH = 21008,
            MCC_ADD_PLAYLIST = 21009,
            MCC_ADD_SMARTLIST = 21010,
            MCC_ADD_PLAYLIST_GROUP = 21011,
            MCC_PROPERTIES = 21012,
            MCC_TOGGLE_TAGGING_MODE = 21013,
            MCC_CUT = 21014,
            MCC_DESELECT_ALL = 21015,
            MCC_DELETE_ALL = 21016,
            MCC_ADD_PODCAST_FEED = 21017,
            MCC_EDIT_PODCAST_FEED = 21018,
            MCC_ADD_PODCAST_DEFAULTS = 21019,
            MCC_CREATE_STOCK_SMARTLISTS = 21020,
            MCC_ENABLE_PODCAST_DOWNLOAD = 21021,
            MCC_DISABLE_PODCAST_DOWNLOAD = 21022,
            MCC_EDIT_PLAYLIST = 21023,
            MCC_EDIT_PLAYING_NOW = 21024,
            MCC_EDIT_DISC_INFORMATION = 21025,
            MCC_EDIT_SMARTLIST = 21026,
            MCC_REFRESH_PODCAST_FEED = 21027,
            MCC_LOOKUP_MOVIE_INFORMATION = 21028,
            MCC_ADD_ZONE = 21029,
            MCC_ADD_AUTOMATIC_PLAYLIST = 21030,
            MCC_SET_WRITE_TAGS = 21031,
            MCC_PASTE_TAGS = 21032,
            MCC_VIEW_SECTION = 22000,
            MCC_TOGGLE_MODE = 22000,
            MCC_THEATER_VIEW = 22001,
            MCC_PARTY_MODE = 22002,
            MCC_SHOW_TREE_ROOT = 22003,
            MCC_FIND_MEDIA = 22004,
            MCC_BACK = 22005,
            MCC_FORWARD = 22006,
            MCC_REFRESH = 22007,
            MCC_SET_LIST_STYLE = 22008,
            MCC_SET_MODE = 22009,
            MCC_OBSOLETE_22010 = 22010, // MCC_SHOW_DB_PLAYLISTS
            MCC_OBSOLETE_22011 = 22011, // MCC_SHOW_PODCASTS
            MCC_SHOW_RECENTLYIMPORTED = 22012,
            MCC_SHOW_TOPHITS = 22013,
            MCC_SHOW_RECENTLYPLAYED = 22014,
            MCC_SET_MEDIA_MODE = 22015,
            MCC_CONFIGURE_ACCESS_CONTROL = 22016,
            MCC_SET_SERVER_MODE = 22017,
            MCC_SET_MODE_FOR_EXTERNAL_PROGRAM_LAUNCH = 22018,
            MCC_SET_MODE_FOR_SECOND_INSTANCE_LAUNCH = 22019,
            MCC_HOME = 22020,
            MCC_ROLLUP_VIEW_HEADER = 22021,
            MCC_FOCUS_SEARCH_CONTROL = 22022,
            MCC_SET_ACTIVE_VIEW_KEY = 22023,
            MCC_CLOSE_VIEW_KEY = 22024,
            MCC_VIEW_ZOOM_SET = 22025,
            MCC_VIEW_ZOOM_INCREMENT = 22026,
            MCC_FIND_MEDIA_WITH_WIZARD = 22027,
            MCC_TOOLS_SECTION = 23000,
            MCC_IMPORT = 23000,
            MCC_RIP_CD = 23001,
            MCC_BURN = 23002,
            MCC_RECORD_AUDIO = 23003,
            MCC_CONVERT = 23004,
            MCC_ANALYZE_AUDIO = 23005,
            MCC_MEDIA_EDITOR = 23006,
            MCC_CD_LABELER = 23007,
            MCC_OBSOLETE_23008 = 23008, // MCC_ERASE_CD_DVD
            MCC_PLUGIN_MANAGER = 23009,
            MCC_SKIN_MANAGER = 23010,
            MCC_OPTIONS = 23011,
            MCC_RENAME_CD_FILES = 23012,
            MCC_OBSOLETE_23013 = 23013, // MCC_CD_FILE_MANAGER
            MCC_OBSOLETE_23014 = 23014, // MCC_ADD_CD_FOLDER
            MCC_HANDHELD_UPLOAD = 23015,
            MCC_HANDHELD_UPDATE_UPLOAD_WORKER_FINISHED = 23016,
            MCC_HANDHELD_CLOSE_DEVICE = 23017,
            MCC_HANDHELD_SHOW_OPTIONS = 23018,
            MCC_HANDHELD_INFO_DUMP = 23019,
            MCC_IMPORT_AUTO_RUN_NOW = 23020,
            MCC_IMPORT_AUTO_CONFIGURE = 23021,
            MCC_HANDHELD_EJECT = 23022,
            MCC_RECORD_TV = 23023,
            MCC_FIND_AND_REPLACE = 23024,
            MCC_CLEAN_PROPERTIES = 23025,
            MCC_FILL_TRACK_ORDER = 23026,
            MCC_MOVE_COPY_FIELDS = 23027,
            MCC_REMOVE_TAGS = 23028,
            MCC_UPDATE_TAGS_FROM_DB = 23029,
            MCC_UPDATE_DB_FROM_TAGS = 23030,
            MCC_LOOKUP_TRACK_INFO_FROM_INTERNET = 23031,
            MCC_SUBMIT_TRACK_INFO_TO_INTERNET = 23032,
            MCC_OBSOLETE_23033 = 23033,
            MCC_FILL_PROPERTIES_FROM_FILENAME = 23034,
            MCC_RENAME_FILES_FROM_PROPERTIES = 23035,
            MCC_COVER_ART_ADD_FROM_FILE = 23036,
            MCC_COVER_ART_QUICK_ADD_FROM_FILE = 23037,
            MCC_COVER_ART_GET_FROM_INTERNET = 23038,
            MCC_COVER_ART_SUBMIT_TO_INTERNET = 23039,
            MCC_COVER_ART_GET_FROM_SCANNER = 23040,
            MCC_COVER_ART_SELECT_SCANNER = 23041,
            MCC_COVER_ART_GET_FROM_CLIPBOARD = 23042,
            MCC_COVER_ART_COPY_TO_CLIPBOARD = 23043,
            MCC_COVER_ART_REMOVE = 23044,
            MCC_COVER_ART_PLAY = 23045,
            MCC_COVER_ART_SAVE_TO_EXTERNAL_FILE = 23046,
            MCC_COVER_ART_REBUILD_THUMBNAIL = 23047,
            MCC_RINGTONE = 23048,
            MCC_CREATE_TEST_CLIPS = 23049,
            MCC_HELP_SECTION = 24000,
            MCC_HELP_CONTENTS = 24000,
            MCC_HELP_HOWTO_IMPORT_FILES = 24001,
            MCC_HELP_HOWTO_PLAY_FILES = 24002,
            MCC_HELP_HOWTO_RIP = 24003,
            MCC_HELP_HOWTO_BURN = 24004,
            MCC_HELP_HOWTO_ORGANIZE_FILES = 24005,
            MCC_HELP_HOWTO_VIEW_SCHEMES = 24006,
            MCC_HELP_HOWTO_MANAGE_PLAYLISTS = 24007,
            MCC_HELP_HOWTO_EDIT_PROPERTIES = 24008,
            MCC_HELP_HOWTO_FIND = 24009,
            MCC_HELP_HOWTO_CONFIGURE = 24010,
            MCC_CHECK_FOR_UPDATES = 24011,
            MCC_BUY = 24012,
            MCC_INSTALL_LICENSE = 24013,
            MCC_REGISTRATION_INFO = 24014,
            MCC_PLUS_FEATURES = 24015,
            MCC_INTERACT = 24016,
            MCC_SYSTEM_INFO = 24017,
            MCC_ABOUT = 24018,
            MCC_CONFIGURE_DEBUG_LOGGING = 24019,
            MCC_WIKI = 24020,
            MCC_TEST = 24021,
            MCC_SHOW_EULA = 24022,
            MCC_BENCHMARK = 24023,
            MCC_TREE_SECTION = 25000,
            MCC_ADD_VIEW_SCHEME = 25000,
            MCC_EDIT_VIEW_SCHEME = 25001,
            MCC_OBSOLETE_25002 = 25002, // MCC_ADD_DEVICE
            MCC_OBSOLETE_25003 = 25003, // MCC_TOGGLE_DEVICE_MODE
            MCC_OBSOLETE_25004 = 25004, // MCC_EMPTY_DEVICE
            MCC_OBSOLETE_25005 = 25005, // MCC_UPLOAD_TO_DEVICE
            MCC_OBSOLETE_25006 = 25006, // MCC_REMOVE_DEVICE
            MCC_OBSOLETE_25007 = 25007, // MCC_UPDATE_DEVICES
            MCC_TREE_ADD_DIRECTORY = 25008,
            MCC_TREE_IMPORT = 25009,
            MCC_TREE_ADD_CD_FOLDER = 25010,
            MCC_UPDATE_FROM_CD_DATABASE = 25011,
            MCC_SUBMIT_TO_CD_DATABASE = 25012,
            MCC_TREE_RIP = 25013,
            MCC_CLEAR_PLAYING_NOW = 25014,
            MCC_COPY_LISTENING_TO = 25015,
            MCC_TREE_SET_EXPANDED = 25016,
            MCC_RESET_VIEW_SCHEMES = 25017,
            MCC_TREE_ERASE_CD_DVD = 25018,
            MCC_UPDATE_FROM_CDPLAYER_INI = 25019,
            MCC_TREE_EJECT = 25020,
            MCC_TREE_ADD_VIRTUAL_DEVICE = 25021,
            MCC_TREE_RENAME_PLAYLIST = 25022,
            MCC_TWITTER_LISTENING_TO = 25023,
            MCC_SCROBBLE_LISTENING_TO = 25024,
            MCC_LIST_SECTION = 26000,
            MCC_LIST_UPDATE_ORDER = 26000,
            MCC_LIST_SHUFFLE_ORDER = 26001,
            MCC_LIST_IMPORT = 26002,
            MCC_LIST_REMOVE_ORDER = 26003,
            MCC_LOCATE_FILE = 26004,
            MCC_LIST_MOVE_DISK_FILES = 26005,
            MCC_LIST_INCREMENT_SELECTION = 26006,
            MCC_LIST_REMOVE_DUPLICATES = 26007,
            MCC_LIST_AUTO_SIZE_COLUMN = 26008,
            MCC_LIST_CUSTOMIZE_VIEW = 26009,
            MCC_LIST_COPY_DISK_FILES = 26010,
            MCC_LIST_SET_RIP_CHECK = 26011,
            MCC_LIST_DOWNLOAD = 26012,
            MCC_LIST_GET_LIST_POINTER = 26013,
            MCC_LOCATE_STACK = 26014,
            MCC_SET_AS_STACK_TOP = 26015,
            MCC_EXPAND_STACK = 26016,
            MCC_COLLAPSE_STACK = 26017,
            MCC_AUTOSTACK = 26018,
            MCC_CHECK_STACKS = 26019,
            MCC_STACK = 26020,
            MCC_UNSTACK = 26021,
            MCC_ADD_TO_STACK = 26022,
            MCC_PANE_RESET_SELECTION = 26023,
            MCC_LIST_REMOVE_ALL = 26024,
            MCC_LIST_LOCK = 26025,
            MCC_PANE_SET_EXPANDED = 26026,
            MCC_SYSTEM_SECTION = 27000,
            MCC_KEYSTROKE = 27000,
            MCC_SHUTDOWN = 27001,
            MCC_PLAYBACK_ENGINE_SECTION = 28000,
            MCC_PLAYBACK_ENGINE_ZOOM_IN = 28000,
            MCC_PLAYBACK_ENGINE_ZOOM_OUT = 28001,
            MCC_PLAYBACK_ENGINE_UP = 28002,
            MCC_PLAYBACK_ENGINE_DOWN = 28003,
            MCC_PLAYBACK_ENGINE_LEFT = 28004,
            MCC_PLAYBACK_ENGINE_RIGHT = 28005,
            MCC_PLAYBACK_ENGINE_ENTER = 28006,
            MCC_PLAYBACK_ENGINE_FIRST = 28007,
            MCC_PLAYBACK_ENGINE_LAST = 28008,
            MCC_PLAYBACK_ENGINE_NEXT = 28009,
            MCC_PLAYBACK_ENGINE_PREVIOUS = 28010,
            MCC_PLAYBACK_ENGINE_PAUSE = 28011,
            MCC_IMAGE_PAN_AND_ZOOM = 28012,
            MCC_IMAGE_TOGGLE_EFFECT = 28013,
            MCC_IMAGE_RAPID_ZOOM = 28014,
            MCC_DVD_SET_AUDIO_STREAM = 28015,
            MCC_DVD_SHOW_MENU = 28016,
            MCC_TV_RECORD = 28017,
            MCC_TV_SNAPSHOT = 28018,
            MCC_TV_CHANGE_STANDARD = 28019,
            MCC_PLAYBACK_ENGINE_OSD_VIDEO_PROC_AMP = 28020,
            MCC_PLAYBACK_ENGINE_SET_CUR_VIDEO_PROC_AMP = 28021,
            MCC_PLAYBACK_ENGINE_SET_ASPECT_RATIO = 28022,
            MCC_PLAYBACK_ENGINE_SCROLL_UP = 28023,
            MCC_PLAYBACK_ENGINE_SCROLL_DOWN = 28024,
            MCC_PLAYBACK_ENGINE_SCROLL_LEFT = 28025,
            MCC_PLAYBACK_ENGINE_SCROLL_RIGHT = 28026,
            MCC_TV_SET_SAVE_TIME_SHIFTING = 28027,
            MCC_PLAYBACK_ENGINE_ZOOM_TO_PRESET = 28028,
            MCC_TV_SCAN_PROGRAMMING_EVENTS = 28029,
            MCC_TV_CHANGE_CHANNEL_KEY = 28030,
            MCC_TV_PLAY_CHANNEL_POSITION = 28031,
            MCC_PLAYBACK_ENGINE_SET_SUBTITLES = 28032,
            MCC_PLAYBACK_ENGINE_SET_AUDIO_STREAM = 28033,
            MCC_PLAYBACK_ENGINE_SET_VIDEO_STREAM = 28034,
            MCC_PLAYBACK_ENGINE_VIDEO_SCREEN_GRAB = 28035,
            MCC_FLAVOR_SPECIFIC_SECTION = 29000,
            MCC_OTHER_SECTION = 30000,
            MCC_RELOAD_MC_VIEW = 30000,
            MCC_CUSTOMIZE_TOOLBAR = 30001,
            MCC_PLAY_TV = 30002,
            MCC_UPDATE_WEBPAGES = 30003,
            MCC_SHOW_RUNNING_MC = 30004,
            MCC_SHOW_MENU = 30005,
            MCC_TUNE_TV = 30006,
            MCC_PLAY_PLAYLIST = 30007,
            MCC_SENDTO_TOOL = 30008,
            MCC_SHOW_VIEW_INFO = 30009,
            MCC_OBSOLETE_30010 = 30010,
            MCC_DEVICE_CHANGED = 30011,
            MCC_CONFIGURE_THEATER_VIEW = 30012,
            MCC_SET_STATUSTEXT = 30013,
            MCC_UPDATE_UI_AFTER_ACTIVE_WINDOW_CHANGE = 30014,
            MCC_REENUM_PORTABLE_DEVICES = 30015,
            MCC_PLAY_ADVANCED = 30016,
            MCC_UPDATE_STATUS_BAR = 30017,
            MCC_REQUEST_PODCAST_UPDATE = 30018,
            MCC_REQUEST_PODCAST_PURGE = 30019,
            MCC_AUDIBLE_ACTIVATE_PC = 30020,
            MCC_SHOW_INVALID_CD_VOLUME_WARNING = 30021,
            MCC_PLAY_TV_CHANNEL_FOR_CLIENT = 30022,
            MCC_STOP_SERVING_TV_FILE = 30023,
            MCC_IMAGE_SECTION = 31000,
            MCC_IMAGE_SET_DESKTOP_BACK = 31000,
            MCC_IMAGE_ROTATE_LEFT = 31001,
            MCC_IMAGE_ROTATE_RIGHT = 31002,
            MCC_IMAGE_ROTATE_UPSIDEDOWN = 31003,
            MCC_IMAGE_RESIZE = 31004,
            MCC_IMAGE_EDIT = 31005,
            MCC_IMAGE_DELETE = 31006,
            MCC_IMAGE_PREVIEW_SHOW = 31007,
            MCC_IMAGE_PREVIEW_HIDE = 31008,
            MCC_IMAGE_LOCATE_ON_MAP = 31009,
            MCC_QUERY_SECTION = 32000,
            MCC_QUERY_UI_MODE = 32000,
            MCC_COMMANDS_SECTION = 33000,
            MCC_GET_SELECTED_FILES = 33000,
            MCC_PRINTVIEW = 33001,
            MCC_OUTPUT = 33002,
            MCC_SETFOCUS = 33003,
            MCC_SELECT_FILES = 33004,
            MCC_DOUBLE_CLICK = 33005,
            MCC_PLAY_OR_SHOW = 33006,
            MCC_SHOW_CURRENT_FILE = 33007,
            MCC_BUY_SELECTED_TRACKS = 33008,
            MCC_BUY_ALL_TRACKS = 33009,
            MCC_BUY_ALBUM = 33010,
            MCC_UPDATE_AFTER_PLUGIN_INSTALLED = 33011,
            MCC_UPDATE_AFTER_SKIN_INSTALLED = 33012,
            MCC_NOTIFICATIONS_SECTION = 34000,
            MCC_NOTIFY_FONT_CHANGED = 34000,
            MCC_NOTIFY_VIEW_CHANGED = 34001,
            MCC_NOTIFY_BEFORE_ACTIVE_VIEW_CHANGED = 34002,
            MCC_NOTIFY_ACTIVE_VIEW_CHANGED = 34003,
            MCC_NOTIFY_PLAYER_INFO_CHANGED = 34004,
            MCC_NOTIFY_TOOLTIPS_CHANGED = 34005,
            MCC_NOTIFY_OPTIONS_CHANGED = 34006,
            MCC_UPDATE = 34007,
            MCC_NOTIFY_FOCUS_CHANGED = 34008,
            MCC_SAVE_PROPERTIES = 34009,
            MCC_NOTIFY_UI_MODE_CHANGED = 34010,
            MCC_NOTIFY_SELECTION_CHANGED = 34011,
            MCC_NOTIFY_FILE_CHANGED = 34012,
            MCC_NOTIFY_FILE_STATUS_CHANGED = 34013,
            MCC_NOTIFY_FILE_ENSURE_VISIBLE = 34014,
            MCC_NOTIFY_GET_TAB_HWNDS = 34015,
            MCC_NOTIFY_BURNER_QUEUE_CHANGED = 34016,
            MCC_NOTIFY_BURNER_PROGRESS_CHANGED = 34017,
            MCC_NOTIFY_BURNER_STATUS_CHANGED = 34018,
            MCC_NOTIFY_BURNER_STARTED = 34019,
            MCC_NOTIFY_BURNER_FINISHED_INTERNAL = 34020,
            MCC_NOTIFY_BURNER_FINISHED = 34021,
            MCC_NOTIFY_BURNER_FAILED_INTERNAL = 34022,
            MCC_NOTIFY_BURNER_FAILED = 34023,
            MCC_NOTIFY_BURNER_CLOSE_UI = 34024,
            MCC_NOTIFY_BURNER_PREPARE_FOR_NEXT_COPY = 34025,
            MCC_NOTIFY_RIP_STARTED = 34026,
            MCC_NOTIFY_RIP_FINISHED = 34027,
            MCC_NOTIFY_RIP_FAILED = 34028,
            MCC_NOTIFY_RIP_PROGRESS_CHANGED = 34029,
            MCC_NOTIFY_RIP_QUEUE_CHANGED = 34030,
            MCC_NOTIFY_DVD_RIP_STARTED = 34031,
            MCC_NOTIFY_DVD_RIP_FINISHED = 34032,
            MCC_NOTIFY_DVD_RIP_FAILED = 34033,
            MCC_NOTIFY_DVD_RIP_PROGRESS_CHANGED = 34034,
            MCC_NOTIFY_DOWNLOAD_FINISHED = 34035,
            MCC_NOTIFY_DOWNLOAD_FAILED = 34036,
            MCC_NOTIFY_DOWNLOAD_STATUS_CHANGED = 34037,
            MCC_NOTIFY_STATUS_CHECKER_COMPLETE = 34038,
            MCC_NOTIFY_CURRENT_ZONE_CHANGED = 34039,
            MCC_NOTIFY_DISPLAY_OWNER_CHANGED = 34040,
            MCC_NOTIFY_AFTER_FIRST_UPDATE_LAYOUT_WINDOW = 34041,
            MCC_NOTIFY_AFTER_FIRST_UPDATE_APPLY_VIEW_STATE = 34042,
            MCC_NOTIFY_PROCESS_TIME_REMAINING = 34043,
            MCC_NOTIFY_UI_UPDATE_ENABLE_DISABLE_STATES = 34044,
            MCC_NOTIFY_UI_SKIN_CHANGED = 34045,
            MCC_UPDATE_WINDOW_LAYOUT = 34046,
            MCC_NOTIFY_SAVE_UI_BEFORE_SHUTDOWN = 34047,
            MCC_OBSOLETE_34046 = 34048,
            MCC_NOTIFY_PLAYLIST_FILES_CHANGED = 34049,
            MCC_NOTIFY_PLAYLIST_INFO_CHANGED = 34050,
            MCC_NOTIFY_PLAYLIST_ADDED_INTERNAL = 34051,
            MCC_NOTIFY_PLAYLIST_ADDED_BY_USER = 34052,
            MCC_NOTIFY_PLAYLIST_REMOVED = 34053,
            MCC_NOTIFY_PLAYLIST_COLLECTION_CHANGED = 34054,
            MCC_NOTIFY_PLAYLIST_PROPERTIES_CHANGED = 34055,
            MCC_NOTIFY_HANDHELD_UPLOAD_STARTED = 34056,
            MCC_NOTIFY_HANDHELD_AFTER_DEVICE_CHANGED = 34057,
            MCC_NOTIFY_HANDHELD_QUEUE_CHANGED = 34058,
            MCC_NOTIFY_HANDHELD_INFO_COMPLETE = 34059,
            MCC_NOTIFY_HANDHELD_AFTER_UPLOAD_FINISHED = 34060,
            MCC_NOTIFY_COMPACT_MEMORY = 34061,
            MCC_NOTIFY_SEARCH_CHANGED = 34062,
            MCC_NOTIFY_SEARCH_CONTEXT_CHANGED = 34063,
            MCC_NOTIFY_UPDATE_SHOPPING_CART = 34064,
            MCC_NOTIFY_UPDATE_NAVIGATION_TRAIL = 34065,
            MCC_NOTIFY_IMPORT_STARTED = 34066,
            MCC_NOTIFY_IMPORT_FINISHED = 34067,
            MCC_NOTIFY_ROTATED_IMAGES = 34068,
            MCC_NOTIFY_LOGIN_STATE_CHANGE = 34069,
            MCC_NOTIFY_MYGAL_PROGRESS = 34070,
            MCC_NOTIFY_MYGAL_DONE = 34071,
            MCC_NOTIFY_PODCAST_CHANGED = 34072,
            MCC_NOTIFY_PODCAST_SETTINGS_CHANGED = 34073,
            MCC_NOTIFY_CONVERT_PROGRESS = 34074,
            MCC_NOTIFY_CONVERT_UPDATE = 34075,
            MCC_NOTIFY_BREADCRUMBS_CHANGED = 34076,
            MCC_NOTIFY_UI_LANGUAGE_CHANGED = 34077,
            MCC_NOTIFY_INSTALLED_PLUGINS_CHANGED = 34078,
            MCC_NOTIFY_SUGGESTED_MUSIC_CHANGED = 34079,
            MCC_NOTIFY_VIEW_SETTINGS_CHANGED = 34080,
            MCC_NOTIFY_BEFORE_CONFIGURE_VIEW_SETTINGS = 34081,
            MCC_NOTIFY_TV_RECORDING_CHANGED = 34082,
            MCC_NOTIFY_TV_PROGRAMMING_GUIDE_CHANGED = 34083,
            MCC_NOTIFY_TV_CHANNELS_CHANGED = 34084,
            MCC_NOTIFY_TV_RECORDING_STARTED = 34085,
            MCC_NOTIFY_TV_RECORDING_FINISHED = 34086,
            MCC_NOTIFY_IMPORT_FILES_ADDED = 34087,
            MCC_NOTIFY_PLAYBACK_OPTIONS_CHANGED = 34088,
            MCC_NOTIFY_BEFORE_LAYOUT_USER_INTERFACE = 34089,
            MCC_NOTIFY_AFTER_LAYOUT_USER_INTERFACE = 34090,
            MCC_NOTIFY_ZONE_ADDED_OR_REMOVED = 34091,
            MCC_NOTIFY_ZONE_LINKED_OR_UNLINKED = 34092,
            MCC_NOTIFY_LIBRARY_LOCATIONS_CHANGED = 34093,
            MCC_NOTIFY_DSP_SETTINGS_CHANGED_IN_CODE = 34094,
            MCC_NOTIFY_OPTICAL_DISC_CHANGED = 34095,
            MCC_STORE_SECTION = 35000,
            MCC_STORE_DOWNLOAD = 35000,
            MCC_STORE_PURCHASE = 35001,
            MCC_STORE_SEARCH_AMAZON = 35002,
            MCC_STORE_SEARCH_AMAZON_MP3_STORE = 35003,
            MCC_STORE_TSHIRT = 35004,
            MCC_LAST = 40000
        }

        public enum ModeNames
        {
            Standard,
            Minime,
            Fullscreen,
            Theater
        }
        #endregion CommandConstants

        private MCCore() {
        }

        #region Lazy Initializing Singleton Instance
        // Thread-Safe Singleton Pattern - Lazy Initializing
        // This holds the Interface to the Media Center Instance that is to be used for all operations
        private static MediaCenter.IMJAutomation _instance = null;
        // Use a lock object to prevent multiple instances of Media Center from being launched if the thread isn't protected.  using MSDN advised lock statement.
        private static readonly object InstanceLock = new object();
        // Singleton guts, with thread safe protocols intact.
        public static IMJAutomation Instance
        {
            get
            {
                    // First get a lock on the Instance Object, so we don't get multiple instances.
                    lock (InstanceLock)
                    {
                        // Now double check!!  Since the code calling the Instance may be on a different thread.
                        // Ask me why I know this.
                        if (_instance == null)
                        {
                            // GetMC runs inside the lock, so concurrent first callers block until
                            // the connection is made or fails. A failure leaves _instance null and
                            // the next call tries again.
                            _instance = GetMC();  // Only fetch the COM Connection when requested.

                            // Now, this should work but let's preload the MCLauncher name for the Instance, otherwise it
                            // can NOT get the version of MC to prepare the name on the fly....
                            // I used to have to do a bunch of this crap because I was dealing with legacy COM.
                            // But, really all I have to do is touch MCLauncher and it loads the version and resolves the name.
                            _ = MCLauncher;

                            // An MC instance launched here is shut down when the process exits (see GetMC).
                        }
                    }
                return _instance;
            }
        }
        #endregion Lazy Initializing Singleton Instance

        #region Public Properties
        public static bool IsMCRunning
        {
            get
            {
                Process[] processes = Process.GetProcesses();
                foreach (var process in processes)
                {
                    // Until the major version is known, any process with "Media Center " in its
                    // name counts. After that, only a name containing that exact major number
                    // matches. Either way the match is on a substring of the process name,
                    // ignoring case.
                    if (_majorVersion < 0)
                    {
                        // If the major version is not loaded lets look for any MC executable, just to get the window handle.
                        if (process.ProcessName.IndexOf("Media Center ", StringComparison.OrdinalIgnoreCase) >= 0)
                            return true;
                    }
                    else
                    {
                        // If the MajorVersion is available; build the window name
                        string str = "Media Center " + _majorVersion.ToString();
                        // and verify that the correct instance is running
                        if (process.ProcessName.IndexOf(str, StringComparison.OrdinalIgnoreCase) >= 0)
                            return true;
                    }
                }
                return false;
            }
        }

        public static int hWnd {
            get {
                return Instance.GetWindowHandle();
            }
        }

        public static string VersionString {
            get {
                return Instance.GetVersion().Version;
            }
        }

        public static int MajorVersion {
            get {
                // The version is read from the player once and cached. -1 marks not yet loaded,
                // for MajorVersion and for the minor and build values below.
                if (_majorVersion < 0) {
                    _majorVersion = Instance.GetVersion().Major;
                    // Lets prep the MCLauncher executable - how we would call command-line options.
                    if (_mcLauncher == null)
                        _ = MCLauncher;  // This is the quickest version, to let the getter of the property handle initializing it on the fly.
                    return _majorVersion;
                }
                return _majorVersion;
            }
        }

        public static int MinorVersion {
            get {
                if (_minorVersion < 0) {
                    _minorVersion = Instance.GetVersion().Minor;
                    return _minorVersion;
                }
                return _minorVersion;
            }
        }

        public static int BuildVersion {
            get {
                if (_buildVersion < 0) {
                    _buildVersion = Instance.GetVersion().Build;
                    return _buildVersion;
                }
                return _buildVersion;
            }
        }


        public static string MCLauncher {
            get {
                if (string.IsNullOrEmpty(_mcLauncher)) {
                    // For example a major version of 30 gives "MC30.exe". The name is built once
                    // and cached, so it keeps the first major version seen.
                    _mcLauncher = string.Format("MC{0}.exe", MajorVersion);
                    return _mcLauncher;
                }
                return _mcLauncher;
            }
        }

        /// <summary>
        /// The value is in milliseconds: 60 * 1000 gives 60 seconds. It also serves as the sleep in
        /// LoadLibrary and the wait for each command-line process.
        /// </summary>
        private static double _connectionTimeout = 60 * 1000;  // This is used with ms time intervals, so this is 60 seconds.  Cuz C# is stupid.
        public static double ConnectionTimeout {
            get { return _connectionTimeout; }
            set {
                // The setter rejects values under 100 ms. WaitForMCToStart divides by 1000 and
                // truncates, so anything below 1000 ms gives it a zero-second wait.
                if (value >= 100)  // No timer less than 100ms!
                    _connectionTimeout = value;
                else
                    throw new ArgumentOutOfRangeException("ConnectionTimeout", "The ConnectionTimeout must be at least 100 milliseconds.");
            }
        }

        public static bool QuitMCWhenDone {
            get { return _quitMCWhenDone; }
            set { _quitMCWhenDone = value; }
        }
        #endregion Public Properties

        #region Private Properties

        private static int _majorVersion = -1;
        private static int _minorVersion = -1;
        private static int _buildVersion = -1;
        private static string _mcLauncher = null;
        private static bool _quitMCWhenDone = false;

        #endregion Private Properties

        #region Public Read-Only Properties

        public class AsyncLoader {
            public void LoadAsync() {
                BackgroundWorker loadingWorker = new BackgroundWorker();
                loadingWorker.DoWork += new DoWorkEventHandler(loadingWorker_DoWork);
                loadingWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(loadingWorker_RunWorkerCompleted);

                // Well, seems like the Background Worker for legacy COM isn't that useful, because the COM
                // call itself is blocking, so we still have to wait for it to spit back the prop value.
                //
                // Also, you can only instantiate one because it is COM, so pretending like it is
                // asynchronous is lipstick on a pig.
                loadingWorker.RunWorkerAsync();
            }
            void loadingWorker_DoWork(object sender, DoWorkEventArgs e) {
                // This COM call still blocks the worker thread. Only the caller's thread is freed.
                e.Result = MCCore.Instance.GetVersion().Version;
            }
            void loadingWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
                if (e.Error != null) {
                    // This exception is thrown inside the completion handler, so it is raised on
                    // the thread that raised RunWorkerCompleted, not returned to LoadAsync's
                    // caller.
                    throw new InvalidComObjectException(
                        "There was an unhandled error connecting to Media Center: " + e.Error.Message,
                        e.Error);
                }
                else {
                    string version = (String) e.Result;
                    Logger.Instance.AddLogMessage("MC Loaded.  Version: " + version);
                    OnAsyncLoadCompleted(EventArgs.Empty);
                }
            }
            public event EventHandler AsyncLoadCompleted;
            protected virtual void OnAsyncLoadCompleted(EventArgs e) {
                EventHandler handler = AsyncLoadCompleted;
                if (handler != null) {
                    handler(this, e);
                }
            }
        }

        #endregion Public Read-Only Properties

        #region Private Methods

        private static IMJAutomation GetMC() {
            MCAutomation mc = null;
            try {
                // Attempt to connect to an existing instance
                Logger.Instance.AddLogMessage("Connecting to running MC instance...");

                // Create a timer with the default connection timeout to prevent COM blocking forever and stopping application execution.
                Timer connectionTimeOutTimer = new Timer();
                // The timer cannot cancel the blocking GetActiveObject call. Its handler only
                // throws on a thread-pool thread if _instance is still null when it fires, so the
                // call here keeps waiting regardless.
                connectionTimeOutTimer.Elapsed += CancelConnectionEvent;
                connectionTimeOutTimer.AutoReset = false;
                connectionTimeOutTimer.Interval = ConnectionTimeout;
                connectionTimeOutTimer.Enabled = true;

                mc = (MCAutomation)ComObjects.GetActiveObject("MediaJukebox Application");
                // Interface version 2 or higher is required. Anything older is rejected even
                // though a connection was made.
                if (mc.IVersion >= 2) { 
                    connectionTimeOutTimer.Enabled = false;
                    Logger.Instance.AddLogMessage("Success.");
                    return mc;
                }
                else { 
                    connectionTimeOutTimer.Enabled = false;
                    throw new InvalidOperationException("MC instance doesn't support the required Automation Interface (Required: 2, Received: " + mc.IVersion + ")");
                }
            }
            catch (Exception ex) {
                // The two HRESULTs are told apart by the comments beside them. Only the
                // no-running-object case tries to launch the player, and any other error is
                // rethrown unchanged.
                if (ex.HResult == unchecked((int)0x800401F3)  // MC Not Registered in COM
                    ) {
                    throw new InvalidOperationException("MC isn't registered properly in COM.  Reinstall the current version of Media Center.", ex);
                }
                else if (ex.HResult == unchecked((int)0x800401E3)  // No Running Object
                    ) {
                    Logger.Instance.AddLogMessage("No running instance of MC found.  Launching...");
                    Timer connectionTimeOutTimer = new Timer();
                    connectionTimeOutTimer.Elapsed += CancelConnectionEvent;
                    connectionTimeOutTimer.AutoReset = false;
                    connectionTimeOutTimer.Interval = _connectionTimeout;  // Default to 60 seconds
                    connectionTimeOutTimer.Enabled = true;
                    // Instantiate a new isolated instance.
                    try {
                        // Creating the object from the ProgID starts a new player process. That is
                        // why QuitMCWhenDone is set on success, so QuitMC without force will close
                        // this instance later.
                        mc = (MCAutomation)ComObjects.CreateInstance("MediaJukebox Application");
                        if (mc.IVersion >= 2) {
                            // Did it appear we were able to talk to it, but really there isn't an MC instance spun up.
                            // Take some query on mc to see if it was successful.
                            // Not sure if it is possible to spin up MC after you acquire the reference via COM
                            // but deferred on quitting MC.  Lets deal with that later.  For now, it checks out.

                            connectionTimeOutTimer.Enabled = false;
                            Logger.Instance.AddLogMessage("Success.");
                            QuitMCWhenDone = true;  // Setting this so it shuts down when the PriviTia instance closes.
                            AppDomain.CurrentDomain.ProcessExit += (sender, e) => QuitMC();
                            return mc;
                        }
                        else {
                            _instance = null;
                            connectionTimeOutTimer.Enabled = false;
                            throw new InvalidOperationException("MC instance doesn't support the required Automation Interface (Required: 2, Received: " + mc.IVersion + ")");
                        }
                    }
                    catch (Exception connEx) {
                        _instance = null;
                        connectionTimeOutTimer.Enabled = false;
                        Logger.Instance.AddLogMessage("Unable to connect to MC!");
                        Logger.Instance.AddLogMessage("ERROR: " + connEx.Message);
                        // Rethrowing the caught variable resets the stack trace to this line. The
                        // original error text survives only in the log and the message.
                        throw connEx;
                    }
                }
                else
                    throw;
            }
        }

        // This checks if we didn't blow away the singleton instance...
        // Not really useful.
        public static bool IsMCInstanceAvailable() {
            if (_instance == null)
                return false;
            else
                return true;
        }

        // This closes the running instance, or if this instance launched MC it'll close that.
        public static void QuitMC() {
            QuitMC(false);
        }

        public static void QuitMC(bool forceQuit) {
            QuitMC(forceQuit, false);
        }

        public static void QuitMC(bool forceQuit, bool quitServer) {
            // Without force, the quit only happens when this library started the player itself.
            // Clearing _instance first means the next Instance read reconnects or relaunches.
            if (QuitMCWhenDone || forceQuit) {
                if (_instance != null)
                    _instance = null;

                // Both paths send MCC_EXIT through the command-line launcher with a second value,
                // ",1" when quitServer is set and ",2" otherwise, for example "20007,2".
                if (quitServer)
                    RunMCCommandLine(CLI_Options.MCC, ((int)MC_COMMANDS.MCC_EXIT) + ",1");
                else
                    RunMCCommandLine(CLI_Options.MCC, ((int)MC_COMMANDS.MCC_EXIT) + ",2");
            }
        }

        public static bool RestartMC() {
            // Reading Instance here can itself launch the player if none is running, before the
            // IsMCRunning check below sees it.
            if (Instance != null) 
                _instance = null;

            if (IsMCRunning) {
                // Restart MC
                RunMCCommandLine(CLI_Options.Restart);
                // A fixed two-second pause gives the restart time to take the old process down
                // before polling. Otherwise WaitForMCToStart could see the old process and return
                // at once.
                Thread.Sleep(2000);
                bool success = WaitForMCToStart();
                if (success) 
                    return true;
                else
                    return false;
            }
            else {
                // This just starts a new MC Instance.
                _ = Instance.GetVersion().Major;
                return true;
            }
        }
        public static bool RestartMC(bool readOnly) {
            if (!readOnly)
                return RestartMC();

            // A read-only restart forces a full quit including the server, and launches with
            // /LibraryReadOnly only after the process is gone. If exit times out, nothing is
            // launched and false is returned.
            QuitMC(true, true);
            bool success = WaitForMCToExit();
            if (success) {
                RunMCCommandLine(CLI_Options.LibraryReadOnly);
                return true;
            }
            else
                return false;
        }

        public static bool LoadLibrary(string newLibraryName, bool waitAndCheck) {
            string connName = null;
            string connFolder = null;

            Instance.GetLibrary(ref connName, ref connFolder);
            // Library names match case-insensitively, and an already-loaded library returns true
            // without touching the player. connName is dereferenced directly, so a null name from
            // GetLibrary throws here.
            if (connName.Equals(newLibraryName, StringComparison.OrdinalIgnoreCase)) {
                // If the library is already loaded, just return.
                return true;
            }

            // The cached connection is dropped before switching, so later calls reconnect to the
            // instance that has the new library loaded.
            if (_instance != null)
                _instance = null;

            if (QuitMCWhenDone) {
                QuitMC();
                WaitForMCToExit();
            }

            Logger.Instance.AddLogMessage("Loading new Library: " + newLibraryName);
            RunMCCommandLine(CLI_Options.Library, "\"" + newLibraryName + "\"");
            if (waitAndCheck) {
                // When checking, the caller is blocked for the full ConnectionTimeout, 60 seconds
                // by default. After that the library name is read back through a fresh connection.
                System.Threading.Thread.Sleep((int)ConnectionTimeout);
                Instance.GetLibrary(ref connName, ref connFolder);
                if (connName.Equals(newLibraryName, StringComparison.OrdinalIgnoreCase)) 
                    return true;
                else
                    return false;
            }
            return true;
        }

        public static void LoadLibrary(string newLibraryName) {
            LoadLibrary(newLibraryName, false);
        }

        public static bool WaitForMCToStart() {
            if (IsMCRunning)
                return true;

            bool isTimeout = false;
            int timer = 0;
            // The wait is in whole seconds, polled once a second. For example 60000 ms gives 60
            // checks, and 1500 ms truncates to 1.
            int maxTime = (int)(ConnectionTimeout / 1000);
            Logger.Instance.AddLogMessage("Waiting for MC to start for " + maxTime + " seconds...");
            while (!isTimeout) {
                if (IsMCRunning)
                    break;

                if (timer >= maxTime) {
                    isTimeout = true;
                    break;
                }

                Thread.Sleep(1000);  // wait 1 second then check again.  Max is 60 seconds unless changed.
                timer++;
            }
            if (!isTimeout) {
                Logger.Instance.AddLogMessage("MC Started.");
                return true;
            }
            else {
                // After a timeout the process is checked once more, so a start that lands on the
                // last second still counts as success.
                if (!IsMCRunning) {
                    Logger.Instance.AddLogMessage("MC failed to start within " + maxTime + " seconds.");
                    return false;
                }
                else
                    return true;
            }
        }

        public static bool WaitForMCToExit() {
            // When there is no cached connection and no matching process, there is nothing to wait
            // for.
            if (_instance == null
                && !IsMCRunning)
                return true;

            // The process name is "Media Center " plus the major version, for example "Media
            // Center 30". Reading MajorVersion can connect to or launch the player if the version
            // is not cached yet.
            string exeName = "Media Center " + MajorVersion.ToString();

            bool isTimeout = false;
            int timer = 0;
            // The exit wait is twice the start wait: the default 60 seconds gives 120 one-second
            // polls.
            int maxTime = (int)(ConnectionTimeout / 1000) * 2;  // double the typical connection timeout.  We want MC to completely exit before returning.
            Logger.Instance.AddLogMessage("Waiting for MC to exit for " + maxTime + " seconds...");
            while (!isTimeout) {
                Process[] processes = Process.GetProcessesByName(exeName);
                if (processes.Count() == 0)
                    break;

                if (timer >= maxTime) {
                    isTimeout = true;
                    break;
                }

                Thread.Sleep(1000);  // wait 1 second then check again.
                timer++;
            }
            if (!isTimeout) {
                Logger.Instance.AddLogMessage("MC Exited.");
                return true;
            }
            else {
                Logger.Instance.AddLogMessage("MC failed to exit within " + maxTime + " seconds.");
                return false;
            }
        }

        #endregion Private Methods

        #region Timeout Cancellation and Force Quitting

        private static void CancelConnectionEvent(Object source, ElapsedEventArgs e) {
            // This runs on a timer thread. The exception is raised there, not in the caller
            // waiting on the COM call.
            if (_instance == null) 
                throw new InvalidOperationException("MC failed to load within timeout: " +  TimeSpanUtil.ConvertMillisecondsToSeconds(ConnectionTimeout) + " seconds.");
        }

        #endregion Timeout Cancellation and Force Quitting

        #region Destructor

        ~MCCore() {
            // This finalizer only runs for an MCCore object. The constructor is private and
            // nothing here creates one, so the statics are not shut down through this path.
            QuitMC();
        }

        #endregion Destructor

        #region Common MC Commands

        public static List<string> GetMCPlaylistNames() {
            IMJPlaylistsAutomation playlists = Instance.GetPlaylists();
            // With no playlists the result is null, not an empty list. Callers must check for
            // null.
            if (playlists != null 
                && playlists.GetNumberPlaylists() > 0)  // Check if there are any playlists in the library by using playlists.GetNumberPlaylists()
            {

                List<string> playlistNames = new List<string>();

                for (int i = 0; i < playlists.GetNumberPlaylists(); i++) {
                    IMJPlaylistAutomation playlist = playlists.GetPlaylist(i);
                    string fullName;
                    // The full name is the path and the name joined with a backslash, for example
                    // "Groups\Road Trip". The same rule is used by GetPlaylist below, so its names
                    // round-trip through this list.
                    if (playlist.Path == "")
                        fullName = playlist.Name;
                    else
                        fullName = playlist.Path + @"\" + playlist.Name;

                    playlistNames.Add(fullName);
                }
                // Sorting uses the current culture's default string comparison.
                playlistNames.Sort();
                return playlistNames;

            }
            else
                return null;
        }

        public static IMJPlaylistAutomation GetPlaylist(string playlistFullName) {
            if (playlistFullName == "" || playlistFullName == null)
                return null;

            IMJPlaylistsAutomation playlists = Instance.GetPlaylists();
            if (playlists != null && playlists.GetNumberPlaylists() > 0)  // Check if there are any playlists in the library by using playlists.GetNumberPlaylists()
            {
                IMJPlaylistAutomation playlist = null;
                bool playlistFound = false;
                for (int i = 0; i < playlists.GetNumberPlaylists(); i++) {
                    playlist = playlists.GetPlaylist(i);
                    string fullName;
                    if (playlist.Path == "")
                        fullName = playlist.Name;
                    else
                        fullName = playlist.Path + @"\" + playlist.Name;

                    // The first playlist whose full name matches, ignoring case, is returned. When
                    // names repeat, later duplicates cannot be reached.
                    playlistFound = fullName.Equals(playlistFullName, StringComparison.OrdinalIgnoreCase);
                    if (playlistFound)
                        break;
                }
                if (playlistFound)
                    return playlist;
                else
                    return null;
            }
            else
                return null;

        }

        public static IMJCurPlaylistAutomation PlayPlaylist(IMJPlaylistAutomation playlist, int zoneIndex, bool detachDisplay) {
            // A zone index that GetZone does not resolve must come back as null for the
            // ArgumentException to fire.
            IMJZoneAutomation zone = Instance.GetZones().GetZone(zoneIndex);
            if (zone == null)
                throw new ArgumentException("Zone Index provided not found: " + zoneIndex, "zoneIndex");

            // Playback is stopped and Playing Now is emptied before any files are added, so the
            // new list starts clean at position 0.
            zone.GetPlayback().Stop();  // Stop playback so we can change the Playing Now
            zone.GetCurPlaylist().RemoveAllFiles();

            List<IMJFileAutomation> playlistFiles = GetMCFileList(playlist.GetFiles());
            int i = 0;
            foreach (IMJFileAutomation file in playlistFiles) {
                // Files are added by key at increasing positions, which keeps the playlist order.
                zone.GetCurPlaylist().AddFileByKey(file.GetKey(), i);
                i++;
            }
            zone.GetCurPlaylist().Position = 0;  // Start at the beginning.

            zone.GetPlayback().Play();

            if (detachDisplay)
                SendMCCore(MCCore.MC_COMMANDS.MCC_DETACH_DISPLAY, 1, zoneIndex);


            return zone.GetCurPlaylist();
        }

        #endregion Common MC Commands

        #region MC File Manipulations

        /// <summary>
        /// Gets a list of all MC Fields
        /// </summary>
        /// <returns>A list of _all_ MC Fields</returns>
        public static List<string> GetAllFields() {
            List<string> fields = new List<string>();
            IMJFieldsAutomation mcFields = Instance.GetFields();
            // Fields are listed by display name from GetName(false). These names are the strings
            // the copy and exclusion lists use.
            for (int i = 0; i < mcFields.GetNumberFields(); i++) {
                IMJFieldAutomation mcField = mcFields.GetField(i);
                string mcFieldName = mcField.GetName(false);
                fields.Add(mcFieldName);
            }
            return fields;
        }

        /// <summary>
        /// Get the value of a field where the type is Boolean
        /// </summary>
        /// <remarks>
        /// If the value of the field of the file is non-numeric, it displays a message in the log.
        /// If the value of the field of the file is negative, it returns false.
        /// </remarks>
        /// <param name="mcFile">The MC File to check</param>
        /// <param name="fieldName">The field to check that is a boolean integer type</param>
        /// <returns>The parsed value of a boolean status as expressed in the file's field</returns>
        public static bool GetBooleanField(IMJFileAutomation mcFile, string fieldName) {
            if (!string.IsNullOrEmpty(mcFile.Get(fieldName, false))) {
                try {
                    // Values above 0 mean true. 0, negative numbers, an empty value and
                    // non-numeric text all give false, and only the non-numeric case is logged.
                    int result = Convert.ToInt32(mcFile.Get(fieldName, false));
                    if (result > 0)
                        return true;
                    else
                        return false;
                }
                catch (Exception e) {
                    // I don't know the best way to handle this if the field doesn't hold a numeric value.
                    if (e is FormatException || e is OverflowException) {
                        Logger.Instance.AddLogMessage(fieldName + " is set to an invalid value (should be an integer, greater than 0 for true): " + mcFile.Get(fieldName, false));
                        Logger.Instance.AddLogMessage("  For File: " + mcFile.Filename);
                        return false;
                    }
                    else
                        throw;
                }

            }
            else  // if the field doesn't exist, then act like a boolean assume false
                return false;
        }

        #endregion MC File Manipulations

        #region SendMCCore

        public static int SendMCCore(int command) {
            return SendMCCore(command, 0);
        }

        public static int SendMCCore(int command, int parameter) {
            MessageHelper messageHelper = new MessageHelper();
            // Each command is a window message sent to the player's main window, so hWnd opens or
            // reuses the COM connection on every send.
            return messageHelper.sendWindowsMessage(hWnd, WM_MC_COMMAND, command, parameter);
        }

        public static int SendMCCore(int command, int parameter, int zoneIndex) {
            return SendMCCore(command, Utilities.MakeMCCPlaybackParam(parameter, zoneIndex));
        }

        public static int SendMCCore(MC_COMMANDS command) {
            return SendMCCore(command, 0);
        }

        public static int SendMCCore(MC_COMMANDS command, int parameter) {
            MessageHelper messageHelper = new MessageHelper();
            return messageHelper.sendWindowsMessage(hWnd, WM_MC_COMMAND, (int)command, parameter);
        }

        public static int SendMCCore(MC_COMMANDS command, int parameter, int zoneIndex) {
            return SendMCCore((int) command, parameter, zoneIndex);
        }

        #endregion SendMCCore

        #region Command Line Utilities

        public static int RunMCCommandLine(string option, string parameter) {
            string commandOption = null;
            if (!string.IsNullOrEmpty(option)) {
                // A non-empty option must begin with "/". An empty option with a non-empty
                // parameter is rejected, and when both are empty the launcher runs with no
                // arguments.
                if (String.Compare(option.Substring(0, 1), "/") == 0)
                    commandOption = option;  // For consistency.
                else {
                    throw new ArgumentException("MC Command Launcher must start with a / character.  Option given was: " + option, "option");
                }
            }
            else
                commandOption = string.Empty;

            if (!string.IsNullOrEmpty(commandOption) &&  !string.IsNullOrEmpty(parameter)) 
                commandOption = commandOption + " " + parameter;
            else if (string.IsNullOrEmpty(commandOption) || !string.IsNullOrEmpty(parameter)) {
                if (string.IsNullOrEmpty(commandOption) && !string.IsNullOrEmpty(parameter)) 
                    throw new ArgumentException("MC Command Launcher cannot an empty option with non-empty parameter.  Parameter given was: " + parameter, "parameter");
                else
                    commandOption = string.Empty;  // They are _both_ empty.
            }
            Process proc = new Process();
            Logger.Instance.AddLogMessage("Running MC Command Line: " + MCLauncher + " " + commandOption);
            try {
                proc.StartInfo.FileName = MCLauncher;
                proc.StartInfo.CreateNoWindow = true;
                proc.StartInfo.ErrorDialog = true;
                if (!string.IsNullOrEmpty(commandOption))
                    proc.StartInfo.Arguments = commandOption;
                proc.Start();
                // The launcher gets at most ConnectionTimeout to finish. If it is still running,
                // it is asked to close when it responds and killed when it does not.
                proc.WaitForExit((int)ConnectionTimeout);   // We don't want to be blocking on external processes.
            }
            catch (Exception ex) {
                Logger.Instance.AddLogMessage(ex);
                throw;
            }

            if (proc.HasExited)
                return proc.ExitCode;
            else {
                if (proc.Responding) {
                    Logger.Instance.AddLogMessage(MCLauncher + " did not exit as expected, and will be closed manually.  Please check your Media Center installation for trouble.");
                    proc.CloseMainWindow();
                }
                else { 
                    Logger.Instance.AddLogMessage(MCLauncher + " has stopped responding and will be killed manually.  Please check your Media Center installation for trouble.");
                    proc.Kill();
                }
                // ExitCode is read once the process has exited; one that does not close within
                // ConnectionTimeout is killed.
                if (!proc.WaitForExit((int)ConnectionTimeout))
                    proc.Kill();
                proc.WaitForExit();
                return proc.ExitCode;
            }

        }

        public static int RunMCCommandLine(string option) {
            return RunMCCommandLine(option, null);
        }

        public static int RunMCCommandLine(MCCore.CLI_Options option) {
            // The enum member name becomes the switch, so Restart becomes "/Restart". Renaming a
            // member changes the command sent.
            string optionStr = "/" + Enum.GetName(typeof(MCCore.CLI_Options), option);
            return RunMCCommandLine(optionStr, null);
        }

        public static int RunMCCommandLine(MCCore.CLI_Options option, string parameter) {
            string optionStr = "/" + Enum.GetName(typeof(MCCore.CLI_Options), option);
            return RunMCCommandLine(optionStr, parameter);
        }

        public static int RunMCCommandLine(MCCore.CLI_CommandParams commandParameter) {
            // commands don't need an int parameter, only a string.
            string commandParameterStr = Enum.GetName(typeof(MCCore.CLI_CommandParams), commandParameter);
            return RunMCCommandLine("/Command", commandParameterStr);
        }

        public static int RunMCCommandLine(MCCore.ModeNames modeName) {
            string modeNameStr = Enum.GetName(typeof(MCCore.ModeNames), modeName);
            return RunMCCommandLine("/Mode", modeNameStr);
        }

        #endregion Command Line Utilities

        #region Library Utilities

        public static void BackupLibrary() {
            _ = Instance;  // This should just get ref to the property that wraps the singleton instance. Right?
            SendMCCore(MC_COMMANDS.MCC_BACKUP_LIBRARY);
        }

        // If the library is loaded over a network, some update operations are not allowed.
        public static bool IsNetworkLibrary() {
            string connName = null;
            string connFolder = null;
            Instance.GetLibrary(ref connName, ref connFolder);
            if (connName == null || connFolder == null)
                throw new InvalidOperationException("Media Center does not appear to have a valid Library loaded.");
            // The match must be at index greater than 0. A folder that begins with the marker does
            // not count as a network library.
            if (connFolder.IndexOf(@"\Connected Library\", StringComparison.OrdinalIgnoreCase) > 0)
                return true;
            else
                return false;
        }

        #endregion Library Utilities

        #region Legacy methods from MCcom, to preserve the API
        // These are left here for compatibility for external developers,
        // In the future these will moved to an PriviTia Utility.

        /// <summary>
        /// Prints all the fields and its matching value for a given file.
        /// </summary>
        /// <remarks>
        /// It only prints the field if the field is non-empty for the given file.
        /// </remarks>
        /// <param name="filename">The file location (used as the file key by MC) to look information up for.</param>
        public static void PrintAllValidFields(string filename) {
            List<string> fields = GetAllFields();

            foreach (string field in fields) {
                string fieldValue = Instance.GetFile(filename).Get(field, false);
                if (!string.IsNullOrEmpty(fieldValue)) {
                    Logger.Instance.AddLogMessage(field + " : " + fieldValue);
                }
            }
        }

        /// <summary>
        /// Returns a dictionary of all MC Fields and their matching value for the given file.
        /// </summary>
        /// <remarks>
        /// It only includes the Field and Value if the field is non-empty for the given file.
        /// </remarks>
        /// <param name="filename">The file location (used as the file key by MC) to look information up for.</param>
        /// <returns>If successful a dictionary of all of the MC Fields and their matching values for the given file is returned.  Otherwise, null is returned.</returns>
        public static Dictionary<string, string> GetAllValidFields(string filename) {
            // Check if the file is null or not in the database.
            if (string.IsNullOrEmpty(Instance.GetFile(filename).Filename))
                return null; // Should raise some type of exception or log the error to the log?
            Dictionary<string, string> validFields = new Dictionary<string, string>();

            List<string> fields = GetAllFields();

            foreach (string field in fields) {
                string fieldValue = Instance.GetFile(filename).Get(field, false);
                if (!string.IsNullOrEmpty(fieldValue)) {
                    // Field names from GetAllFields are added as dictionary keys, so two fields
                    // with the same display name would throw here.
                    validFields.Add(field, fieldValue);
                }
            }
            return validFields;
        }

        #endregion  // Utility methods moved from MCcom

        #region PriviTia added public methods

        #region Basics

        /// <summary>
        /// Given a file, from the Media Center Database (IMJFileAutomation), write a sidecar file to update the sidecar file for platforms that read external metadata files.
        /// </summary>
        /// <remarks>
        /// The current default behavior only writes a sidecar file for metadata updates over the network. This method provides a way to force the save behavior.
        /// </remarks>
        /// <param name="filename">The filename (Identified by MC as the File Key) of the file to save </param>
        /// <returns>True on success, false if the filename doesn't exist in MC</returns>
        public static bool ForceSaveToTag(string filename) {
            if (string.IsNullOrEmpty(filename))
                return false;

            IMJFileAutomation mcFile = Instance.GetFile(filename);
            if (!string.IsNullOrEmpty(mcFile.Filename)) {
                // First, store the current comment value.
                string currentCommentStore = mcFile.Comment;
                // The Comment field is set to a random value and then set straight back. This
                // marks the entry as changed so SaveToTag below writes the tag even when no real
                // field changed. The random suffix keeps the value from ever matching the existing
                // comment. The net field content is unchanged.
                mcFile.Comment = "Write me a sidecar file - " + prirenix.Utilities.StringUtilities.RandomString(6);
                // Then, restore it to its original value.
                mcFile.Comment = currentCommentStore;
                mcFile.SaveToTag();

                // A refresh command is sent to the player window after every save, so batch calls
                // send one message per file.
                SendMCCore(MC_COMMANDS.MCC_REFRESH);
                return true;
            }
            else
                return false;
        }
        /// <params name="mcFile">The file object, from Media Center (IMJFileAutomation)</params>
        /// <summary>
        /// Overloaded method.  Given a file, from the Media Center Database (IMJFileAutomation), write a sidecar file to update the sidecar file for platforms that read external metadata files.
        /// </summary>
        /// <remarks>
        /// The current default behavior only writes a sidecar file for metadata updates over the network. This method provides a way to force the save behavior.
        /// </remarks>
        /// <returns>True on success, false if the filename doesn't exist in MC</returns>
        public static bool ForceSaveToTag(IMJFileAutomation mcFile) {
            return ForceSaveToTag(mcFile.Filename);
        }
        /// <param name="filenames">The list of filenames (Identified by MC as the File Key) of the files to save </param>
        /// <summary>
        /// Overloaded method.  Given a list of filenames, from the Media Center Database (IMJFileAutomation), write a sidecar file to update the sidecar file for platforms that read external metadata files.
        /// </summary>
        /// <remarks>
        /// The current default behavior only writes a sidecar file for metadata updates over the network. This method provides a way to force the save behavior.
        /// </remarks>
        /// <returns>True on success, false if the filename doesn't exist in MC</returns>
        public static bool ForceSaveToTag(List<string> filenames) {
            // Every file is attempted even after a failure. The result is false if any single file
            // was missing from the library.
            bool success = true;
            foreach (string filename in filenames) {
                if (!ForceSaveToTag(filename))
                    success = false;
            }
            return success;
        }

        #endregion Basics

        #region Library Utilities

        /// <summary>
        /// Translates a list of filenames (as keys in a Media Center Library) to a list of Media Center File Automation Prototypes (IMJFileAutomation)
        /// </summary>
        /// <param name="filenames">The list of file locations (used as the file key by MC) to get information about</param>
        /// <returns>A list of files from Media Center</returns>
        public static List<IMJFileAutomation> GetMCFileList(List<string> filenames) {
            // We don't want to omit files by default
            return GetMCFileList(filenames, false);
        }
        /// <summary>
        /// Overloaded method - Translates a list of filenames (as keys in a Media Center Library) to a list of Media Center File Automation Prototypes (IMJFileAutomation)
        /// </summary>
        /// <param name="omitMissingFiles">Omit missing files (i.e. Don't include filenames in the return list that do not exist in the library)</param>
        /// <param name="filenames">The list of file locations (used as the file key by MC) to get information about</param>
        /// <returns>Returns a list of IMJFileAutomation objects</returns>
        public static List<IMJFileAutomation> GetMCFileList(List<string> filenames, bool omitMissingFiles) {
            // The only way to convert a filename to an MC File object is to use the Instance GetFile(filename) and add that to a List<string>

            List<IMJFileAutomation> mcFiles = new List<IMJFileAutomation>();

            foreach (string fileName in filenames) {
                IMJFileAutomation mcFile = Instance.GetFile(fileName);
                if (omitMissingFiles) {
                    // Missing entries are recognised by an empty Filename. Without
                    // omitMissingFiles they stay in the list as empty file objects, which keeps
                    // the output aligned with the input positions.
                    if (!string.IsNullOrEmpty(mcFile.Filename))
                        mcFiles.Add(mcFile);
                    else
                        Logger.Instance.AddLogMessage("Media Center does not contain the file: " + fileName);
                }
                else
                    mcFiles.Add(mcFile);
            }

            return mcFiles;
        }

        /// <summary>
        /// Translates a list of file keys (MC's unique identifier for a file) to a list of Media Center File Automation Prototypes (IMJFileAutomation)
        /// </summary>
        /// <param name="mcFileKeys">The list of file keys to get information about</param>
        /// <returns>A list of files from Media Center</returns>
        public static List<IMJFileAutomation> GetMCFileList(List<int> fileKeys) {
            // We don't want to omit files by default
            return GetMCFileList(fileKeys, false);
        }
        /// <summary>
        /// Overloaded method - Translates a list of file keys (MC's unique identifier for a file) to a list of Media Center File Automation Prototypes (IMJFileAutomation)
        /// </summary>
        /// <param name="omitMissingFiles">Omit missing files (i.e. Don't include keys in the return list that do not exist in the library)</param>
        /// <param name="filenames">The list of file keys to get information about</param>
        /// <returns>Returns a list of IMJFileAutomation objects</returns>
        public static List<IMJFileAutomation> GetMCFileList(List<int> fileKeys, bool omitMissingFiles) {
            // The only way to convert a FileKey to an MC File object is to use the Instance GetFileByKey(file key) and add that to a List<string>

            List<IMJFileAutomation> mcFiles = new List<IMJFileAutomation>();

            foreach (int fileKey in fileKeys) {
                IMJFileAutomation mcFile = Instance.GetFileByKey(fileKey);
                if (omitMissingFiles) {
                    if (!string.IsNullOrEmpty(mcFile.Filename))
                        mcFiles.Add(mcFile);
                    else
                        Logger.Instance.AddLogMessage("Media Center does not contain the file key: " + fileKey);
                }
                else
                    mcFiles.Add(mcFile);
            }

            return mcFiles;
        }

        /// <summary>
        /// Translates an MC Files object from a method like GetFiles() or GetSelectedFiles() into a list of MC File Automation Prototype objects
        /// </summary>
        /// <param name="mcFiles">The IMJFilesAutomation object from MC </param>
        /// <returns>Returns a list of IMJFileAutomation objects</returns>
        public static List<IMJFileAutomation> GetMCFileList(IMJFilesAutomation files) {
            // You can get a list of selected files using Instance.GetSelectedFiles();
            // What you get back is a IMJFilesAutomation Object (not the same object as IMJFileAutomaton)

            List<IMJFileAutomation> mcFiles = new List<IMJFileAutomation>();

            // The file count is read again on every iteration.
            for (int i = 0; i < files.GetNumberFiles(); i++) {
                mcFiles.Add(files.GetFile(i));
            }

            return mcFiles;
        }

        /// <summary>
        /// Translates a list of filenames (as keys in a Media Center Library) to a Media Center Files object (IMJFilesAutomation) used by MC internally
        /// </summary>
        /// <param name="filenames">The list of file locations (used as the file key by MC) to get information about</param>
        /// <returns>Returns an MC IMJFilesAutomation object (not the same as IMJFileAutomation that you work with)</returns>
        public static IMJFilesAutomation GetMCFilesFromList(List<string> filenames) {
            IMJFilesAutomation mcFiles = Instance.CreateFiles();
            foreach (string fileName in filenames) {
                mcFiles.AddFile(fileName);
            }
            return mcFiles;
        }

        /// <summary>
        /// Translates a list of file keys (MC's unique identifier for a file) to a Media Center Files object (IMJFilesAutomation) used by MC internally
        /// </summary>
        /// <param name="mcFileKeys">The list of file keys to get information about</param>
        /// <returns>Returns an MC IMJFilesAutomation object (not the same as IMJFileAutomation that you work with)</returns>
        public static IMJFilesAutomation GetMCFilesFromList(List<int> fileKeys) {
            IMJFilesAutomation mcFiles = Instance.CreateFiles();
            foreach (int fileKey in fileKeys) {
                mcFiles.AddFileByKey(fileKey);
            }
            return mcFiles;
        }

        /// <summary>
        /// Translates a list of file keys (MC's unique identifier for a file) to a Media Center Files object (IMJFilesAutomation) used by MC internally
        /// </summary>
        /// <param name="mcFileKeys">The list of file keys to get information about</param>
        /// <returns>Returns an MC IMJFilesAutomation object (not the same as IMJFileAutomation that you work with)</returns>
        public static IMJFilesAutomation GetMCFilesFromList(List<IMJFileAutomation> files) {
            IMJFilesAutomation mcFiles = Instance.CreateFiles();
            foreach (IMJFileAutomation file in files) {
                mcFiles.AddFileByKey(file.GetKey());
            }
            return mcFiles;
        }

        public static IMJFileAutomation CopyFileMetadata(IMJFileAutomation copyFromFile, string copyToFilename) {
            // Don't clone stats fields by default
            return CopyFileMetadata(copyFromFile, copyToFilename, false);
        }

        public static IMJFileAutomation CopyFileMetadata(IMJFileAutomation copyFromFile, IMJFileAutomation copyToFile) {
            // Don't clone stats fields by default
            return CopyFileMetadata(copyFromFile, copyToFile, false);
        }

        public static IMJFileAutomation CopyFileMetadata(IMJFileAutomation copyFromFile, string copyToFilename, bool cloneOnlyStats) {
            if (string.IsNullOrEmpty(copyToFilename)) {
                Logger.Instance.AddLogMessage("The Destination File was not given.");
                return null;
            }
            IMJFileAutomation copyToFile = Instance.GetFile(copyToFilename);
            // A destination that is not yet in the library is imported, but only if it exists on
            // disk. A nonexistent path returns null instead of creating an entry.
            if (string.IsNullOrEmpty(copyToFile.Filename)) {
                if (File.Exists(copyToFilename))
                    copyToFile = Instance.ImportFile(copyToFilename);
                else {
                    Logger.Instance.AddLogMessage("Unable to import Destination File.  It does not exist on disk: " + copyToFilename);
                    return null;  // The file doesn't exist or it is a nonsense filename.
                }

            }

            return CopyFileMetadata(copyFromFile, copyToFile, cloneOnlyStats);
        }

        public static IMJFileAutomation CopyFileMetadata(IMJFileAutomation copyFromFile, IMJFileAutomation copyToFile, bool cloneOnlyStats) {
            if (string.IsNullOrEmpty(copyFromFile.Filename)) {
                Logger.Instance.AddLogMessage("Unable to Copy Metadata.  The Source File does not exist in Media Center.");
                return null;
            }
            if (string.IsNullOrEmpty(copyToFile.Filename)) {
                Logger.Instance.AddLogMessage("Unable to Copy Metadata.  The Destination File does not exist in Media Center.");
                return null;
            }
            // Copying a file onto itself is refused, comparing case-insensitively. The later
            // UpdateFromFile would otherwise reread the very file whose values were just written.
            if (copyFromFile.Filename.Equals(copyToFile.Filename, StringComparison.OrdinalIgnoreCase)) {
                Logger.Instance.AddLogMessage("Unable to Copy Metadata.  The Source and Destination files are the same.");
                return null;
            }
            Logger.Instance.AddLogMessage("Copying File Metadata from: " + copyFromFile.Filename);
            Logger.Instance.AddLogMessage("  To: " + copyToFile.Filename);
            List<string> fieldList = null;
            // With cloneOnlyStats only the fixed stats list is copied. Otherwise every library
            // field is copied except the stock exclusions plus any user exclusions, so per-file
            // physical properties and stack links stay with the destination.
            if (cloneOnlyStats) {
                fieldList = CopyMetadataOnlyStatsFields.ToList();
            }
            else
                fieldList = GetAllFields().Except(CopyMetadataExceptFields).ToList();

            foreach (string field in fieldList) {
                string fieldValue = copyFromFile.Get(field, false);
                // If the source file doesn't have this field, just leave the destination file for consistency.
                // This eliminates the copyToFile having data in fields where the source simply doesn't care.
                if (!string.IsNullOrEmpty(fieldValue))
                    copyToFile.Set(field, fieldValue);
            }

            // The order matters. Values are saved to the tag first, then UpdateFromFile rereads
            // the file so fields the source left empty drop the destination's old data.
            // ForceSaveToTag then writes once more.
            copyToFile.SaveToTag();
            // This forces MC to clear the field value that doesn't exist in the Source if the old destination had data there.
            copyToFile.UpdateFromFile(true, false);
            ForceSaveToTag(copyToFile);
            return copyToFile;
        }

        /// <summary>
        /// The default array of metadata fields to skip during a copy operation.
        /// </summary>
        /// <remarks>
        /// This list was derived from experiments of copying metadata from one file to another. The list is designed to prevent the following:
        ///   File Properties:  Prevent raw file information (and also parent information) from being copied from the source to the destination.
        ///     This includes file type, media type, file properties such as bitrate, frequency, or genre, which should be different for every 
        ///     new file.
        ///   Write Blocker:  Prevents a child file from inheriting the parent file's Write Blocker... such that it puts the child of the parent 
        ///     into write-block mode, preventing saving of further edits through MC.
        ///     
        /// You can use CloneStatsOnly in the metadata copy methods to only clone the statistics like date imported, number of plays, last skipped, etc.
        /// The list of field values for stats is available in the static string array MCCore.CopyMetadataOnlyStatsFields
        ///     
        /// To add additional exceptions.  Add a string array and use copyMetadataUserExceptFields.
        /// </remarks>
        public static string[] CopyMetadataUserExceptFields { get; set; }
        /// <summary>
        /// Fields never copied between files: paths, type, physical properties, derived date parts
        /// and stack links. These describe the particular file or its stack membership rather than
        /// the content.
        /// </summary>
        private static readonly string[] CopyMetadataStockExceptFields = new string[] { "Filename",
                                                                                "File Type",
                                                                                "Media Type",
                                                                                "Volume Name",
                                                                                "Filename (name)",
                                                                                "Filename (path)",
                                                                                "Stack Top",
                                                                                "Stack Files",
                                                                                "Stack View",
                                                                                "Bitrate",
                                                                                "File Size",
                                                                                "Duration",
                                                                                "Width",
                                                                                "Height",
                                                                                "Date (day)",
                                                                                "Date (month)",
                                                                                "Date (year)",
                                                                                "Date (filename friendly)",
                                                                                "Dimensions",
                                                                                "Sample Rate",
                                                                                "Channels",
                                                                                "Bit Depth",
                                                                                "Compression",
                                                                                "Aspect Ratio",
                                                                                "FPS"
                                                                            };
        /// <summary>
        /// Play and rating statistics are the only fields copied when cloneOnlyStats is true. They
        /// are also copied in a full copy because they are not in the stock exclusions.
        /// </summary>
        private static readonly string[] CopyMetadataOnlyStatsFields = new string[] { "Date Imported",
                                                                                "Skip Count",
                                                                                "Last Skipped",
                                                                                "Number Plays",
                                                                                "Last Played",
                                                                                "Rating",
                                                                            };
        private static string[] CopyMetadataExceptFields {
            get {
                // When no user exclusions are set, the stock array itself is returned, not a copy.
                if (CopyMetadataUserExceptFields != null) {
                    // Union removes duplicates, so a user entry that repeats a stock field is
                    // harmless. The combined array is rebuilt on every read, which means a change
                    // to CopyMetadataUserExceptFields takes effect on the next copy.
                    return CopyMetadataStockExceptFields.ToList().Union(CopyMetadataUserExceptFields.ToList()).ToArray();
                }
                else
                    return CopyMetadataStockExceptFields;
            }
        }

        /// <summary>
        /// Replaces the file location of an MC File Object with the new file location - Used to Replace Clean Copies
        /// </summary>
        /// <remarks>
        /// This is a shortcut that 
        /// <ul>
        /// <li>accepts the 'dirty' file location as a string, looks up the MC file Object, then replaces it.</li>
        /// <li>Cannot coalesce File Types (i.e. mp3->mp2 would fail).</li>
        /// </ul>
        /// </remarks>
        /// <param name="oldFilename">The original file (Dirty Copy) used as the resource for the cleaned file (Clean File)</param>
        /// <param name="newFilename">The new file (Clean Copy) of the original file</param>
        /// <returns>A reference to the original file, with meta data retained if successful, null otherwise.</returns>
        public static IMJFileAutomation ReplaceFile(string oldFilename, string newFilename) {
            return ReplaceFile(oldFilename, newFilename, false);
        }

        /// <summary>
        /// Replaces the file location of an MC File Object with the new file location - Used to Replace Clean Copies
        /// </summary>
        /// <remarks>
        /// This is a shortcut that 
        /// <ul>
        /// <li>accepts the 'dirty' file location as a string, looks up the MC file Object, then replaces it.</li>
        /// <li>Cannot coalesce File Types (i.e. mp3->mp2 would fail).</li>
        /// <li>Allows the deletion of the source file after a successful replacement.  This is used on remote or
        /// mounted drive file locations.  Deleting the original locally still maintains the reference to thu
        /// source file, even if its actually mounted as a foriegn drive (i.e. NAS).</li>
        /// </ul>
        /// </remarks>
        /// <param name="oldFilename">The original file (Dirty Copy) used as the resource for the cleaned file (Clean File)</param>
        /// <param name="newFilename">The new file (Clean Copy) of the original file</param>
        /// <returns>A reference to the original file, with meta data retained if successful, null otherwise.</returns>
        public static IMJFileAutomation ReplaceFile(string oldFilename, string newFilename, bool deleteSourceFile) {
            // Make sure the file actually exists on the disk
            if (!Path.IsPathRooted(oldFilename) || !File.Exists(oldFilename))
                throw new ArgumentException("The original file does not exist on disk: " + oldFilename, "oldFilename");

            IMJFileAutomation oldMCFile = Instance.GetFile(oldFilename);

            return ReplaceFile(oldMCFile, newFilename, deleteSourceFile);
        }

        /// <summary>
        /// Overloaded method - Replaces the file location of an MC File Object with the new file location - Used to Replace Clean Copies
        /// </summary>
        /// <remarks>
        /// This is the main implementation method of Replace File.
        /// </remarks>
        /// <param name="oldFile">The original file (Dirty Copy) used as the resource for the cleaned file (Clean File)</param>
        /// <param name="newFilename">The new file (Clean Copy) of the original file</param>
        /// <returns>A reference to the original file, with meta data retained if successful, null otherwise.</returns>
        public static IMJFileAutomation ReplaceFile(IMJFileAutomation oldFile, string newFilename) {
            return ReplaceFile(oldFile, newFilename, false);
        }

        /// <summary>
        /// Overloaded method - Replaces the file location of an MC File Object with the new file location - Used to Replace Clean Copies
        /// </summary>
        /// <remarks>
        /// This is a shortcut that 
        /// <ul>
        /// <li>accepts the 'dirty' file location as a string, looks up the MC file Object, then replaces it.</li>
        /// <li>Cannot coalesce File Types (i.e. mp3->mp2 would fail)</li>
        /// </ul>
        /// </remarks>
        /// <param name="oldFile">The original file (Dirty Copy) used as the resource for the cleaned file (Clean File)</param>
        /// <param name="newFilename">The new file (Clean Copy) of the original file</param>
        /// <param name="deleteSourceFile">True to delete the old file (i.e. it is on a network and doesn't need to be kept around)</param>
        /// <returns>A reference to the original file, with meta data retained if successful, null otherwise.</returns>
        public static IMJFileAutomation ReplaceFile(IMJFileAutomation oldFile, string newFilename, bool deleteSourceFile) {
            return ReplaceFile(oldFile, newFilename, deleteSourceFile, false);
        }

        /// <summary>
        /// Overloaded method - Replaces the file location of an MC File Object with the new file location - Used to Replace Clean Copies
        /// </summary>
        /// <remarks>
        /// This is a shortcut that 
        /// <ul>
        /// <li>accepts the 'dirty' file location as a string, looks up the MC file Object, then replaces it.</li>
        /// <li>Cannot coalesce File Types (i.e. mp3->mp2 would fail)</li>
        /// <li>Allows the deletion of the source file after a successful replacement.  This is used on remote or
        /// mounted drive file locations.  Deleting the original locally still maintains the reference to thu
        /// source file, even if its actually mounted as a foriegn drive (i.e. NAS).</li>
        /// <li>Allows the override of the media type matching in the event of coalescing files (changing extensions)</li>
        /// </ul>
        /// </remarks>
        /// <param name="oldFile">The original file (Dirty Copy) used as the resource for the cleaned file (Clean File)</param>
        /// <param name="newFilename">The new file (Clean Copy) of the original file</param>
        /// <param name="deleteSourceFile">True to delete the old file (i.e. it is on a network and doesn't need to be kept around)</param>
        /// <param name="overrideTypeMatching">True to override the check to Media Type matching.  caveat emptor, this should only be used as an override
        /// and to coalesce files with different extensions.  You should probably call ReplaceFileExtension instead for this parameter.</param>
        /// <returns>A reference to the original file, with meta data retained if successful, null otherwise.</returns>
        public static IMJFileAutomation ReplaceFile(IMJFileAutomation oldFile, string newFilename, bool deleteSourceFile, bool overrideTypeMatching) {
            // Verify the old File Object exists
            if (string.IsNullOrEmpty(oldFile.Filename)) {
                Logger.Instance.AddLogMessage("Replace File Error:  The file supplied does not exist in Media Center.");
                return null;
            }
            Logger.Instance.AddLogMessage("Replacing file: " + oldFile.Filename);
            Logger.Instance.AddLogMessage("  With file: " + newFilename);
            // Make sure the file actually exists on the disk
            if (!Path.IsPathRooted(newFilename) || !File.Exists(newFilename))
                throw new ArgumentException("The replacement file (newFilename) does not exist on disk: " + newFilename);

            // When the old and new paths are equal, ignoring case, the old entry is returned
            // unchanged and nothing is deleted.
            if (oldFile.Filename.Equals(newFilename, StringComparison.OrdinalIgnoreCase)) {
                Logger.Instance.AddLogMessage("  Skipped: Files are the same.");
                return oldFile;
            }

            // The old path is captured now because the filename on oldFile is overwritten by
            // SetNoDirty below. After that point the original location can only be reached through
            // this string, which the optional disk delete needs.
            string deletableFilename = oldFile.Filename;  // We store this once.  because once we replace, it is cleared from MC's database.

            IMJFileAutomation newMCFile = Instance.GetFile(newFilename);
            if (string.IsNullOrEmpty(newMCFile.Filename)) {
                // Need to import the file first
                newMCFile = Instance.ImportFile(newFilename);  // Hey, import, should be faster.  Surely the new file is there, because we _just_ ripped it.
                if (newMCFile == null)
                    throw new ArgumentException("MC is unable to import the file: " + newFilename, "newFilename");
                Logger.Instance.AddLogMessage("  Imported new file: " + newMCFile.Filename);
            }
            // If not overriding the file type matching, then check if the media types are the same for the source and 'dirty' file.
            // this allows you to coalesce files that are actually using different extensions, but you should probably
            // call ReplaceFileExtension to perform that.
            if (!overrideTypeMatching) {
                // Assure that both of the files are identical media types (i.e. we don't want to leave an AVI pointed at an AC3 file)
                string oldFileType = oldFile.Get("Media Type", false);
                string newFileType = newMCFile.Get("Media Type", false);
                // Media Type values must match ignoring case. An empty string on both sides also
                // counts as a match.
                if (!oldFileType.Equals(newFileType, StringComparison.OrdinalIgnoreCase)) {
                    throw new ArgumentException("Replacement type mismatch: The [Media Type] of the files must match." + Environment.NewLine + "  " + newFilename + " (" + newFileType + ")" + Environment.NewLine + "  " + deletableFilename + " (" + oldFileType + ")" + Environment.NewLine, "overrideTypeMatching");
                }
            }

            // Copy metadata from source to destination file.
            IMJFileAutomation newFileAsReplacement = CopyFileMetadata(oldFile, newFilename);
            if (newFileAsReplacement == null)
                throw new InvalidOperationException("Unable to pre-clone file Metadata.  Operation failed.");

            // Remove the file being replaced from the MC database (don't do Instance.RemoveFile).  Need to remove from db, not the disk.
            // This will remove it from playlists.
            // If using RemoveFile, it isn't so clean.  Leave a few parent-less children around in the database.
            // It is cleaner if we move up to the parent, and run DeleteFile to dot he same effect, minus the children left behind.
            Instance.GetFile(newFilename).SilentDeleteFile();
            // A 100 millisecond pause separates the two delete passes on the new file's entry.
            // Both passes go through a fresh GetFile lookup rather than reusing newMCFile, so each
            // one acts on whatever entry the library currently holds for that path.
            Thread.Sleep(100);  // These first two passes does _something_  the third makes it leave the last one.
            Instance.GetFile(newFilename).SilentDeleteFile();
            Logger.Instance.AddLogMessage("  Removed from MC: " + newFilename);

            Logger.Instance.AddLogMessage("  Replacing...");
            // Update the new filename to the MC File Automation.  Explicitly, no dirty.
            oldFile.SetNoDirty("Filename", newFilename);
            // Save that to Disk

            oldFile.SaveToTag();

            // Update MC from the file, since we aren't explicity checking for dirty.  Again, explicitly, no, dirty, check.
            oldFile.UpdateFromFile(true, false);
            oldFile.SaveToTag();

            // Always completely save the file to the tags, which forces a write.
            ForceSaveToTag(oldFile);

            // Do some checks to ensure the file got saved as expected and the fully saved.
            if (oldFile.Filename.Equals(newFilename, StringComparison.OrdinalIgnoreCase)) {
                Logger.Instance.AddLogMessage("  File Replaced.");
                if (deleteSourceFile) {
                    File.Delete(deletableFilename);
                    Logger.Instance.AddLogMessage("  Deleted File from Disk: " + deletableFilename);
                }
                return oldFile;
            }
            else {
                Logger.Instance.AddLogMessage("  Replacement Failed.  The current filename is: " + oldFile.Filename);
                return null;  // The save failed, or similar.
            }
        }

        /// <summary>
        /// Overloaded method - Replaces the file extension of an MC File Object with a new file extension.
        /// </summary>
        /// <remarks>
        /// This method assumed that the file in the modified file location actually exists, and is in a media relationship with
        /// the original file.  i.e. Write Blocker Copies (WAV -> MP3 -> MP2).
        /// </remarks>
        /// <param name="oldFile">The original file (Dirty Copy) used as the resource for the cleaned file (Clean File)</param>
        /// <param name="newExtension">The new file extension to replace the old</param>
        /// <param name="deleteSourceFile">True to delete the old file (i.e. it is on a network and doesn't need to be kept around)</param>
        /// <returns>A reference to the original file, with meta data retained if successful, null otherwise.</returns>
        public static IMJFileAutomation ReplaceFileExtension(IMJFileAutomation oldFile, string newExtension, bool deleteSourceFile) {
            return ReplaceFileExtension(oldFile, newExtension, deleteSourceFile, false);
        }

        /// <summary>
        /// Overloaded method - Replaces the file extension of an MC File Object with a new file extension.
        /// </summary>
        /// <remarks>
        /// This method assumed that the file in the modified file location actually exists, and is in a media relationship with
        /// the original file.  i.e. Write Blocker Copies (WAV -> MP3 -> MP2).
        /// <note>
        /// Deleting the original file requires some time for MC to release any locks on the file.  If you expect
        /// to delete the original file (DeleteSourceFile = true), then you should call Instance.GetFile(file).RemoveFile()?
        /// on the source file, then delay and call the delete again without a file object to clean it up.
        /// </note>
        /// </remarks>
        /// <param name="oldFile">The original file (Dirty Copy) used as the resource for the cleaned file (Clean File)</param>
        /// <param name="newExtension">The new file extension to replace the old</param>
        /// <param name="deleteSourceFile">True to delete the old file (i.e. it is on a network and doesn't need to be kept around)</param>
        /// <param name="overrideTypeMatching">True to override the check to Media Type matching.</param>
        /// <returns>A reference to the original file, with meta data retained if successful, null otherwise.</returns>
        public static IMJFileAutomation ReplaceFileExtension(IMJFileAutomation oldFile, string newExtension, bool deleteSourceFile, bool overrideTypeMatching) {

            // The extension may be given with or without a dot, for example "mp3" or ".mp3". It
            // must contain no spaces.
            if (string.IsNullOrEmpty(newExtension)
                || newExtension.Contains(" ")  // Don't allow spaces in the file extensions.
                || !prirenix.Utilities.StringUtilities.IsValidFileExtension(newExtension, false)) {
                throw new ArgumentException("Replace File Error: Invalid Extension provided (" + newExtension + ").", "newExtension");
            }

            // Prepend the dot if it isn't there.
            if (prirenix.Utilities.StringUtilities.Left(newExtension, 1) != ".")
                newExtension = "." + newExtension;

            // Only the extension changes, so "C:\a\song.wav" with "mp3" becomes "C:\a\song.mp3".
            // That file must already exist for ReplaceFile to accept it.
            string newFilename = Path.ChangeExtension(oldFile.Filename, newExtension);

            return ReplaceFile(oldFile, newFilename, deleteSourceFile, overrideTypeMatching);

        }

        /// <summary>
        /// Process a list of a replacement files (Clean Copies used as replacements for original 'dirty' copies)
        /// </summary>
        /// <param name="replacementList">A list of files used to replace files in MC</param>
        /// <returns>A Statuses (enum) containing the Summary of how the process went</returns>
        public static IngestFile.Statuses IngestFiles(List<IngestFile> replacementList) {
            IngestFile.Statuses ret = IngestFile.Statuses.Completed;
            // A null or empty list reports Unprocessed, not Completed.
            if (replacementList != null && replacementList.Count > 0) {
                Logger.Instance.AddLogMessage("Ingesting Multiple Files: " + replacementList.Count);
                var result = IngestFile.Statuses.Unprocessed;
                foreach (IngestFile step in replacementList) {
                    // Every step runs even after a failure. Any result other than Completed turns
                    // the overall status to Failed.
                    result = step.Process();
                    if (result != IngestFile.Statuses.Completed)
                        ret = IngestFile.Statuses.Failed;  // Skip, Stop(timeout), Fail, or Cancel may be the result, but we don't care.  If it didn't go right, we'll mark it as such.
                }
                return ret;
            }
            else {
                Logger.Instance.AddLogMessage("Ingesting Cancelled: There are no files to process.");
                return IngestFile.Statuses.Unprocessed;
            }
        }

        /// <summary>
        /// Process a list of a replacement files (Clean Copies used as replacements for original 'dirty' copies)
        /// </summary>
        /// <remarks>
        /// <p>This overload simply sets each IngestFiles object to suppress all errors and force all processing steps to ignore errors.</p>
        /// </remarks>
        /// <param name="replacementList">A list of files used to replace files in MC</param>
        /// <param name="suppressAllErrors">True to force all processing steps to be ignored, the cost is they _will_ erase an MC entry without replacing it, I haven't tested this for dirty errors, but i assume that it is possible then.  Use carefully.</param>
        /// <returns>A Statuses (enum) containing the Summary of how the process went</returns>
        public static IngestFile.Statuses IngestFiles(List<IngestFile> replacementList, bool suppressAllErrors) {
            if (suppressAllErrors) {
                // SuppressErrors is set on the caller's objects and stays set after the call.
                foreach (IngestFile file in replacementList) {
                    file.SuppressErrors = true;
                }
            }
            return IngestFiles(replacementList);
        }

        /// <summary>
        /// Shortcut for Add File to Stack - accepts a path as a string and converts it to a file object before calling the stacking method
        /// </summary>
        /// <remarks>Does not set the new file as the stack top!</remarks>
        /// <returns>The file object of the new stack member</returns>
        public static IMJFileAutomation AddFileToStack(IMJFileAutomation stackMember, string newFilename) {
            return AddFileToStack(stackMember, newFilename, false);
        }

        /// <summary>
        /// Shortcut for Add File to Stack - accepts a path as a string and converts it to a file object before calling the stacking method
        /// </summary>
        /// <remarks>If you really don't want the new file to be our top, there really isn't any point in calling this not as the stack top!</remarks>
        /// <returns>The file object of the new stack member</returns>
        public static IMJFileAutomation AddFileToStack(IMJFileAutomation stackMember, string newFilename, bool setAsNewTop) {
            IMJFileAutomation newFile = Instance.GetFile(newFilename);
            if (string.IsNullOrEmpty(newFile.Filename)) {
                // Import failure is detected by an empty Filename on the result, not by a null
                // result.
                newFile = Instance.ImportFile(newFilename);  // Hey, import, should be faster.  Surely the new file is there, because we _just_ ripped it.
                if (string.IsNullOrEmpty(newFile.Filename))
                    throw new ArgumentException("MC is unable to import the file: " + newFilename, "newFilename");
                Logger.Instance.AddLogMessage("  Imported new file: " + newFile.Filename);
            }
            return AddFileToStack(stackMember, newFile, setAsNewTop);
        }

        /// <summary>
        /// Add a file to an existing stack.
        /// </summary>
        /// <remarks>Does not set the new file as the stack top!</remarks>
        /// <param name="stackMember">The existing stack to add the new file</param>
        /// <param name="newFile">The file to be added and stacked.</param>
        /// <returns>The file object of the new stack member</returns>
        public static IMJFileAutomation AddFileToStack(IMJFileAutomation stackMember, IMJFileAutomation newFile) {
            // Defaults to adding the file into the stack, but not as the top of the stack.
            return AddFileToStack(stackMember, newFile, false);
        }

        /// <summary>
        /// Add a file to an existing stack.
        /// </summary>
        /// <param name="stackMember">The existing stack to add the new file</param>
        /// <param name="newFile">The file to be added and stacked.</param>
        /// <param name="setAsNewTop">If the new file is fresher and needs to be the main file of the stack, setting true will make it the new stack leader.</param>
        /// <returns>The file object of the new stack member</returns>
        public static IMJFileAutomation AddFileToStack(IMJFileAutomation stackMember, IMJFileAutomation newFile, bool setAsNewTop) {
            if (string.IsNullOrEmpty(newFile.Filename)) {
                Logger.Instance.AddLogMessage("Unable to add new File to Stack: The new file does not exist in Media Center.");
                return null;
            }
            if (string.IsNullOrEmpty(stackMember.Filename)) {
                Logger.Instance.AddLogMessage("Unable to add new File to Stack: The existing file does not exist in Media Center.");
                return null;
            }
            if (stackMember.Filename.Equals(newFile.Filename, StringComparison.OrdinalIgnoreCase)) {
                Logger.Instance.AddLogMessage("Unable to add new File to Stack: The two provided files are the same.");
                return null;
            }

            // "Stack Top" holds the key of the stack's top file. A value of zero or less is
            // treated as not being in a stack. Convert.ToInt32 returns 0 for a null value but
            // throws on non-numeric text.
            int existingKey = Convert.ToInt32(stackMember.Get("Stack Top", false));
            IMJFileAutomation existingStackTopFile = null;
            List<IMJFileAutomation> existingMembers = null;

            if (existingKey > 0) {
                existingStackTopFile = Instance.GetFileByKey(existingKey);
                if (string.IsNullOrEmpty(existingStackTopFile.Filename)) {
                    Logger.Instance.AddLogMessage("Unable to add new File to Stack: The existing Stack Top is missing.  Stack Top Key: " + existingKey);
                    return null;
                }
            }
            else {
                // Assume the existing file is the top because there isn't a stack top
                existingStackTopFile = stackMember;
                existingStackTopFile.Set("Stack Top", existingStackTopFile.GetKey().ToString());
                existingStackTopFile.Set("Stack View", "0");
                existingKey = existingStackTopFile.GetKey();
            }

            Logger.Instance.AddLogMessage("Adding stack file: " + newFile.Filename);
            Logger.Instance.AddLogMessage("  To current stack under key: " + existingKey + " - filename: " + existingStackTopFile.Filename);

            // Check any existing stack members (redundant, but keeps us clean)
            Logger.Instance.AddLogMessage("  Processing existing stack members...");
            existingMembers = new List<IMJFileAutomation>();
            string existingCSVStackFiles = existingStackTopFile.Get("Stack Files", false);
            if (!string.IsNullOrEmpty(existingCSVStackFiles)) {
                // "Stack Files" is a pipe-separated list of member keys, for example "101|102".
                // Entries that parse to zero or less are skipped, and non-numeric ones throw.
                string[] stackKeys = existingCSVStackFiles.Split('|');
                foreach (string key in stackKeys) {
                    int keyAsInt = Convert.ToInt32(key);
                    if (keyAsInt > 0)
                        existingMembers.Add(Instance.GetFileByKey(keyAsInt));
                }
            }

            if (!setAsNewTop) {
                Logger.Instance.AddLogMessage("  Adding file as new member...");
                // Add the stack member only.

                // Set the new stack file as a member of the existing stack.
                string updatedCSVStackFiles;
                // A new member's key is appended to the top's list, giving for example
                // "101|102|205". The top file itself is not listed as its own member.
                if (string.IsNullOrEmpty(existingCSVStackFiles))
                    updatedCSVStackFiles = newFile.GetKey().ToString();
                else
                    updatedCSVStackFiles = existingCSVStackFiles + "|" + newFile.GetKey().ToString();

                newFile.Set("Stack Top", existingStackTopFile.GetKey().ToString());
                newFile.Set("Stack View", existingStackTopFile.Get("Stack View", false));
                existingStackTopFile.Set("Stack Files", updatedCSVStackFiles);
                existingMembers.Add(newFile);
            } //  if (!setAsNewTop) 
            else {
                Logger.Instance.AddLogMessage("  Adding file as new Stack Top...");
                // Set a new stack top
                existingMembers.Add(existingStackTopFile);  // because the member only list comes from the existingStackTopFile
                List<string> memberCSV = new List<string>();  // to build the video stack list 
                foreach (IMJFileAutomation member in existingMembers) {
                    memberCSV.Add(member.GetKey().ToString());
                    member.Set("Stack Top", newFile.GetKey().ToString());
                }
                String stackedMemberCSV = String.Join("|", memberCSV);  // Convert all the members of the old stack to a CSV to be the new stack.
                // The old top's member list is emptied because only the current top carries "Stack
                // Files". The list is moved wholesale onto the new file.
                existingStackTopFile.Set("Stack Files", string.Empty);  // demote this temporarily.  We will make it a stack member after we figure out membership.
                newFile.Set("Stack Files", stackedMemberCSV);
                newFile.Set("Stack View", existingStackTopFile.Get("Stack View", false));
                // The new top points at itself, which matches how a stack is first created above.
                newFile.Set("Stack Top", newFile.GetKey().ToString());
                existingMembers.Add(newFile);
            }

            // Make sure that the main stack objects are on the stack member referenve list
            if (!existingMembers.Contains(existingStackTopFile))
                existingMembers.Add(existingStackTopFile);
            if (!existingMembers.Contains(newFile))
                existingMembers.Add(newFile);

            // Updates to each member of the stack that already existed
            foreach (IMJFileAutomation member in existingMembers) {
                member.SaveToTag();
                ForceSaveToTag(member);
            }
            Logger.Instance.AddLogMessage("Completed.");
            return newFile;
        }

        /// <summary>
        /// Gets the stack-top (primary) object from an existing stack.
        /// </summary>
        /// <remarks>
        /// <p>
        /// This limitation exists in MC because many operations are performed on the stack top, and by
        /// MC in an internal way, so testing showed it was best to require this approach. 
        /// </p>
        /// </remarks>
        /// <param name="file">The file that is known to be  in a stack</param>
        /// <returns>null if the file is not actually a stack or if the data cannot be retrieved, otherwise returns an IMJFileAutomaton for the top of the stack.</returns>
        public static IMJFileAutomation GetStackTop(IMJFileAutomation file) {
            if (file == null)
                throw new ArgumentNullException("file", "Cannot get Stack Top: The IMJFileAutomation object provided cannot be null.");
            // A file outside any stack gives null. A file that is its own top returns a new lookup
            // of itself.
            int mcKeyOfStackTop = Convert.ToInt32(file.Get("Stack Top", false));
            if (mcKeyOfStackTop > 0) {
                return Instance.GetFileByKey(mcKeyOfStackTop);
            }
            else
                return null; // We didn't recognize the stack result.
        }

        #endregion  // Library Utilities

        #region Registry Utilities

        /// <summary>
        /// Checks if a value is present in the registry.
        /// </summary>
        /// <param name="subKey">The sub-key id of the Media Center registry key to check the existence of.</param>
        /// <param name="valueName">The name of the value to check for.  Leave empty ("") to check subkeys</param>
        /// <returns>The value of the key if found, or null if the key is ambiguous or doesn't exist</returns>
        public static object CheckRegistryKey(string subKey, string valueName) {
            string mcMajorVersion = Instance.GetVersion().Major.ToString();

            string fullKey = null;
            // Without a sub-key the version's root key is read. The version comes from the live
            // player each time, not from the cache.
            if (string.IsNullOrEmpty(subKey))
                fullKey = @"HKEY_CURRENT_USER\Software\J. River\Media Center " + mcMajorVersion;
            else
                fullKey = @"HKEY_CURRENT_USER\Software\J. River\Media Center " + mcMajorVersion + @"\" + subKey; 

            // Registry.GetValue returns null when the value is absent, and also when the key is
            // absent.
            return Microsoft.Win32.Registry.GetValue(fullKey, valueName, null);
        }

        #endregion  // Registry Utilities


        #endregion  // PriviTia added public methods


    } // End of MCCore

} // End of namespace PriviTia
