/* Stand-in for the document server's native spatial library, PWSpatialWrapper.dll: it keeps one
   location box a folder in memory instead of sending it to the server. */
#include <stdlib.h>

typedef struct
{
   int iFolderId;
   double dLatitude;
   double dLongitude;
   double dSize;
} Box;

static Box *m_pBoxes = NULL;
static int m_iCount = 0;

/* The box kept for the folder, or NULL when it has none */
static Box *FindBox(int iFolderId)
{
   for (int iLoop = 0; iLoop < m_iCount; iLoop++)
   {
      if (iFolderId == m_pBoxes[iLoop].iFolderId)
      {
         return &m_pBoxes[iLoop];
      }
   }
   return NULL;
}

/* Keeps the box for the folder; refuses a folder id below 1 or a position off the globe */
int AssignLocationToFolder(int iFolderId, double dLatitude, double dLongitude, double dSize)
{
   if (iFolderId < 1 || dLatitude < -90 || dLatitude > 90 || dLongitude < -180 || dLongitude > 180)
   {
      return 0;
   }
   Box *pBox = FindBox(iFolderId);
   if (NULL == pBox)
   {
      m_pBoxes = realloc(m_pBoxes, (m_iCount + 1) * sizeof(Box));
      pBox = &m_pBoxes[m_iCount++];
      pBox->iFolderId = iFolderId;
   }
   pBox->dLatitude = dLatitude;
   pBox->dLongitude = dLongitude;
   pBox->dSize = dSize;
   return 1;
}

/* Reads back the box kept for the folder, for the tests and the example; 0 when it has none */
int GetFolderLocation(int iFolderId, double *pdLatitude, double *pdLongitude, double *pdSize)
{
   Box *pBox = FindBox(iFolderId);
   if (NULL == pBox)
   {
      return 0;
   }
   *pdLatitude = pBox->dLatitude;
   *pdLongitude = pBox->dLongitude;
   *pdSize = pBox->dSize;
   return 1;
}
