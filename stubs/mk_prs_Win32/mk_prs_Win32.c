/* Stand-in for the vendor's native licence library mk_prs_Win32.dll, written from
   rmZooLicense's use of it. It always refuses: no key is ever accepted. */
#include <stdint.h>

/* Licence count for the NUL-terminated UTF-16 key; 0, a refusal, for every key. */
short test_license(const uint16_t *szKey)
{
  (void)szKey;
  return 0;
}

/* Writes the expiry date as UTF-16 "YYYY:MM:DD" and returns 2 when there is one: never. */
int get_expire_date(uint16_t *szDate)
{
  szDate[0] = 0;
  return 0;
}
