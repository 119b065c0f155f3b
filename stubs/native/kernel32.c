/*
 * 代替 (stand-in): Windows の kernel32.dll のうち RegisterApplicationRestart だけ。
 * Linux には再起動の登録先が無いので、何もせず成功 (S_OK = 0) を返す。
 * App.config の dllmap で kernel32.dll をこのライブラリ (libkernel32.dll.so) に向ける。
 */
#include <stdint.h>

uint32_t RegisterApplicationRestart(const uint16_t *command_line, uint32_t flags)
{
    (void)command_line;
    (void)flags;
    return 0;
}
