/*
 * Plain field holder for a character's id, image URL, nickname and an integer check flag.
 */
namespace AvgMaker_Editor_WPF.Dialog.ReleaseGameWinControl
{
    public class EnumRoleItem
    {
        public int character_id;
        public string character_img_url;
        public string character_nick;
        public int is_check;
    }
}
