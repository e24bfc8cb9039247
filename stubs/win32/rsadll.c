/* Stand-in for the vendor's RSADll.dll (EncryptRSA / DecryptRSA on UTF-16 strings). The vendor's
 * key cannot be had: both functions copy their input to the output and return the length the
 * output needs, counting the terminator. */
#include <stdint.h>

static int copy_utf16(const uint16_t *in, uint16_t *out, int size)
{
    int n = 0, i;
    while (in && in[n])
        n++;
    for (i = 0; out && i < n && i < size - 1; i++)
        out[i] = in[i];
    if (out && size > 0)
        out[i < size ? i : size - 1] = 0;
    return n + 1;
}

int EncryptRSA(const uint16_t *in, uint16_t *out, int size) { return copy_utf16(in, out, size); }

int DecryptRSA(const uint16_t *in, uint16_t *out, int size) { return copy_utf16(in, out, size); }
